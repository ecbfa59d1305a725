/*
 * Combinable bit flags, where each message kind's unread flag is the next bit up, at double its
 * value.
 */
using System;

namespace CCC
{
	[Flags]
	public enum EMessagerMessageFlags
	{
		POPUP = 1,
		POPUP_UNREAD = 2,
		NOTIFY = 4,
		NOTIFY_UNREAD = 8,
		NORMAL = 16,
		NORMAL_UNREAD = 32,
		REPLY = 64,
		REPLY_UNREAD = 128,
		NO_ARCHIVE = 8192,
		UNDELETABLE = 16384,
		UNPROCESSED = 32768
	}
}
