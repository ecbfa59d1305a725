/*
 * Exception that carries a message and the inner exception that caused it.
 */
using System;

public class EDralaviaLanguageNotFound : Exception
{
	public EDralaviaLanguageNotFound(string _Message, Exception _Inner)
		: base(_Message, _Inner)
	{
	}
}
