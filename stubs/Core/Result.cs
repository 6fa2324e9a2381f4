// Stand-in for the Welririx host: the framework's result of a rule, as the module's code uses it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welririx.Core
{
	/// <summary>
	/// How bad a result is.
	/// </summary>
	public enum ResultSeverity
	{
		Success,
		Information,
		Error,
		EXCEPTION
	}

	/// <summary>
	/// The outcome of a rule: success, or one or more failures, each with a code, a severity and a message.
	/// </summary>
	public class Result
	{
		public const long ERROR_BUS_RULE = 1000;
		public const long NO_DATA_FOUND = 100;

		private readonly List<Result> m_Results = new List<Result>();

		/// <summary>
		/// A new successful result.
		/// </summary>
		public static Result Success
		{
			get { return new Result(0, ResultSeverity.Success, null); }
		}

		public Result(long code, ResultSeverity severity, string message)
			: this(null, code, severity, message)
		{
		}

		public Result(long code, ResultSeverity severity, string message, Exception ex)
			: this(null, code, severity, message)
		{
			Exception = ex;
		}

		public Result(object source, long code, ResultSeverity severity, string message)
		{
			Source = source;
			Code = code;
			Severity = severity;
			Message = message;
			if (severity != ResultSeverity.Success)
			{
				m_Results.Add(this);
			}
		}

		public object Source { get; private set; }
		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Message { get; private set; }
		public Exception Exception { get; private set; }

		/// <summary>
		/// True when no failure was added.
		/// </summary>
		public bool IsSuccess
		{
			get { return !m_Results.Exists(r => r.Severity == ResultSeverity.Error || r.Severity == ResultSeverity.EXCEPTION); }
		}

		public bool HasFailed
		{
			get { return !IsSuccess; }
		}

		/// <summary>
		/// True when the only thing wrong is that no data was found.
		/// </summary>
		public bool IsNoDataFound
		{
			get { return m_Results.Exists(r => r.Code == NO_DATA_FOUND); }
		}

		/// <summary>
		/// Each failure or information held.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_Results.GetEnumerator();
		}

		/// <summary>
		/// The failures of both results; the first failure (else the first information) gives the code, severity and message.
		/// </summary>
		public static Result operator +(Result a, Result b)
		{
			if (a == null) return b;
			if (b == null) return a;
			Result res = Success;
			res.m_Results.AddRange(a.m_Results);
			res.m_Results.AddRange(b.m_Results);
			Result first = res.m_Results.Find(r => r.Severity == ResultSeverity.Error || r.Severity == ResultSeverity.EXCEPTION)
				?? res.m_Results.Find(r => r.Severity != ResultSeverity.Success);
			if (first != null)
			{
				res.Source = first.Source;
				res.Code = first.Code;
				res.Severity = first.Severity;
				res.Message = first.Message;
				res.Exception = first.Exception;
			}
			return res;
		}

		public override string ToString()
		{
			return IsSuccess && m_Results.Count == 0 ? "Success" : Severity + " " + Code + ": " + Message;
		}
	}
}
