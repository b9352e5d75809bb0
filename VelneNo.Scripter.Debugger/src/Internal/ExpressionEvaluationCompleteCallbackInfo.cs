/*
 * Serializable evaluation outcome; Children stays null unless requested and expandable, and on
 * failure ErrorMessage is set both here and on Result.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    [Serializable]
    public class ExpressionEvaluationCompleteCallbackInfo
    {
        public ExpressionEvaluationResult Result { get; set; }
        public ExpressionEvaluationResult[] Children { get; set; }
        public string ErrorMessage { get; set; }
    }
}
