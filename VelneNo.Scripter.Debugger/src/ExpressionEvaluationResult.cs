/*
 * Serializable data holder for one evaluated expression, carrying its name, value text, type, an
 * expandable flag and an error message.
 */
using System;

namespace VelneNo.Scripter.Debugger
{
    [Serializable]
    public class ExpressionEvaluationResult
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
        public bool CanExpand { get; set; }
        public string ErrorMessage { get; set; }
    }
}
