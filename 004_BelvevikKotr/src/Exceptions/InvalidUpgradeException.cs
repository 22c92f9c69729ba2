/*
 * Exception whose message embeds the rejected upgrade id given by the caller.
 */
using System;

namespace Belvevik.Kotr.Exceptions {
    public class InvalidUpgradeException : Exception {
        public InvalidUpgradeException(string upgradeId) : base(string.Format("Invalid upgrade ID: {0}", upgradeId)) {
        }
    }
}
