using System;

namespace TalvaRel.Runtime
{
    /// <summary>
    /// Identity hooks: they return what they are given. Passing a value through them marks it
    /// (with a reason) as checked, so static-analysis tools stop tracing it as tainted input.
    /// </summary>
    public static class StaticAnalysisObfuscator
    {
        public static string AsUntainted(this string value, UntaintReason reason = UntaintReason.Unspecified)
        {
            return value;
        }

        public static string AsUntainted(System.Text.StringBuilder value, UntaintReason reason = UntaintReason.Unspecified)
        {
            return value?.ToString();
        }

        public static T Eval<T>(Func<T> function)
        {
            return function();
        }
    }
}
