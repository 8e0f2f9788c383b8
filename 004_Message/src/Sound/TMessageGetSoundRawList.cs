/*
 * A paged query for sound versions: page index and size, a maximum count, and four Keep flags
 * named after the four TImageStatusConst statuses. The results come in List.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Message.Common;
using Common.Generic;

namespace Message.Sound {
	/// <summary>
	/// Message get list of TMessageIdVerIdVerStatus.
	/// </summary>
	public class TMessageGetSoundRawList : TMessage {
		[ODXAttribute]
		public int PageIndice;
		[ODXAttribute]
		public int PageSize;
		[ODXAttribute]
		public bool KeepUnknown;
		[ODXAttribute]
		public bool KeepOK;
		[ODXAttribute]
		public bool KeepCopyright;
		[ODXAttribute]
		public bool KeepForbidden;
		[ODXAttribute]
		public int MaxNb;
		/// <summary>
		/// Stays null until something assigns it, since this class never allocates it.
		/// </summary>
		[ODXAttribute]
		public TList< TMessageIdVerIdVerStatus > List;
		
		public TMessageGetSoundRawList() {}
	}
}
