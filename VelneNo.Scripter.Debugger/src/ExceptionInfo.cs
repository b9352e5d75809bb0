using System;

namespace VelneNo.Scripter.Debugger
{
    /// <summary>
    /// Serializable so the server can pass it by value.
    /// </summary>
    [Serializable]
    public class ExceptionInfo
    {
        #region Public Properties

        public string ExceptionType { get; set; }
        public string Message { get; set; }

        #endregion
    }
}
