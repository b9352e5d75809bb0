using System;

namespace VelneNo.Scripter.Debugger
{
    /// <summary>
    /// Children is set only when they were asked for and the result can be expanded.
    /// </summary>
    public class ExpressionEvaluationCompleteEventArgs : EventArgs
    {
        #region Public Properties

        public ExpressionEvaluationResult Result { get; set; }
        public ExpressionEvaluationResult[] Children { get; set; }
        public string ErrorMessage { get; set; }

        #endregion
    }
}
