// Stand-in for the Welririx framework (the product's host, not to be had here): the result of a call,
// chained with + and read through IsSuccess and IsNoDataFound.
using System;
using System.Collections.Generic;

namespace Welririx.Core
{
    public enum ResultSeverity
    {
        Success,
        Information,
        Warning,
        UserError,
        Error
    }

    [Serializable]
    public class Result
    {
        private readonly List<string> m_Messages = new List<string>();

        public Result(object p_Source, long p_lCode, ResultSeverity p_Severity, string p_sMessage)
            : this(p_lCode, p_Severity, p_sMessage)
        {
            Source = p_Source == null ? null : p_Source.GetType().FullName;
        }

        public Result(long p_lCode, ResultSeverity p_Severity, string p_sMessage)
        {
            Code = p_lCode;
            Severity = p_Severity;
            if (!String.IsNullOrEmpty(p_sMessage))
            {
                m_Messages.Add(p_sMessage);
            }
        }

        public static Result Success
        {
            get { return new Result(0, ResultSeverity.Success, null); }
        }

        /// <summary>
        /// A load that ran without error but found no row.
        /// </summary>
        public static Result NoDataFound
        {
            get { return new Result(0, ResultSeverity.Success, null) { IsNoDataFound = true }; }
        }

        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public string Source { get; private set; }
        public bool IsNoDataFound { get; private set; }

        public bool IsSuccess
        {
            get { return Severity < ResultSeverity.Warning; }
        }

        public IList<string> Messages
        {
            get { return m_Messages.AsReadOnly(); }
        }

        /// <summary>
        /// Keeps the worse severity with its code and source, all messages, and the no-data flag of
        /// either side.
        /// </summary>
        public static Result operator +(Result p_Left, Result p_Right)
        {
            if (p_Left == null) return p_Right;
            if (p_Right == null) return p_Left;

            Result lWorse = p_Right.Severity > p_Left.Severity ? p_Right : p_Left;
            Result lSum = new Result(lWorse.Code, lWorse.Severity, null);
            lSum.Source = lWorse.Source;
            lSum.IsNoDataFound = p_Left.IsNoDataFound || p_Right.IsNoDataFound;
            lSum.m_Messages.AddRange(p_Left.m_Messages);
            lSum.m_Messages.AddRange(p_Right.m_Messages);
            return lSum;
        }

        public override string ToString()
        {
            return Severity + ": " + String.Join(" ", m_Messages);
        }
    }
}
