/*
 * Turns a session ID such as "1-102" into UserId 1 and ItemId 102. Parse throws
 * ArgumentNullException on null and ArgumentException on any other malformed input.
 */
using System;

namespace SelraNia.Common.EmailGateway
{
    /// <summary>
    /// Session of the email gateway, whose ID (SID) reads "{UserId}-{ItemId}".
    /// </summary>
    public class GatewaySession
    {
        public long UserId { get; private set; }
        public long ItemId { get; private set; }

        public static GatewaySession Parse(string sid)
        {
            if (sid == null)
            {
                throw new ArgumentNullException("sid");
            }

            // Splits on every hyphen, so "1--5" gives three parts and is rejected, as is any
            // negative number.
            string[] parts = sid.Split('-');
            long userId, itemId;
            if (parts.Length != 2 || !long.TryParse(parts[0], out userId) || !long.TryParse(parts[1], out itemId))
            {
                throw new ArgumentException("Malformed session ID.", "sid");
            }

            return new GatewaySession { UserId = userId, ItemId = itemId };
        }
    }
}
