/*
 * Error message that can wrap the input message that caused it. ToString encodes the wrapped
 * message with the ODX one-line string encoder, so the report stays on one line of text.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.Base
{
	public class TMessageBug : TMessage
	{
		[ODX]
		public string Error;

		[ODX]
		public TMessage InputMessage;

		public TMessageBug() :
			base()
		{
		}

		public TMessageBug (TMessage inputMessage) : base()
		{
			InputMessage = inputMessage;
		}

		public TMessageBug (TMessage inputMessage, string error) : base()
		{
			Error = error;
			InputMessage = inputMessage;
		}

		public override string ToString ()
		{
			if (InputMessage != null) {
				return "TMessageBug: " + Error + ", input message is " + TODX.GetSingleton ().SerializeObjectToString(InputMessage, new TODXEncoderAsStringOneLine());
			} else {
				return "TMessageBug: " + Error;
			}
		}
	}
}
