/*
 * Declares two parameterless ApplicationException subtypes that carry no extra data and differ
 * only by type.
 */
using System;

namespace nsMisanex485
{
	public class Misanex485NoAnswerException:System.ApplicationException
	{
		public Misanex485NoAnswerException()
		{
		}
	}

  public class Misanex485FatalException : System.ApplicationException
	{
		public Misanex485FatalException()
		{
		}
	}
}
