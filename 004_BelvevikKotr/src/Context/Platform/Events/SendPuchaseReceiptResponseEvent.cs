/*
 * Reports the result of a purchase receipt as a server message and code.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class SendPuchaseReceiptResponseEvent : ResponseEvent
    {
        public SendPuchaseReceiptResponseEvent(string message, int code)
            : base(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE, false)
        {
            Message = message;
            Code = code;
        }
        public SendPuchaseReceiptResponseEvent(bool hasErrors)
            : base(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE, hasErrors)
        {
        }

        public string Message { get; protected set; }
        public int Code { get; protected set; }

        /// <summary>
        /// Code 32 counts as success alongside 200, and IsDuplicate singles that case out. The
        /// flag-only constructor leaves Code at 0, so both checks return false for it.
        /// </summary>
        public bool IsOk()
        {
            return Code == 200 || Code == 32;
        }

        public bool IsDuplicate()
        {
            return Code == 32;
        }
    }
}
