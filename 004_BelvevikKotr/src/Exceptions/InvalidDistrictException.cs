/*
 * Exception whose message embeds the unknown district id passed to the constructor.
 */
using System;

namespace Belvevik.Kotr.Exceptions {
    public class InvalidDistrictException : Exception {
        public InvalidDistrictException(string districtId) : base(string.Format("District with id: {0} does not exists!", districtId)) {
        }
    }
}
