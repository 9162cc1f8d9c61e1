/*
 * Tests the runtime type of a boxed value against fixed sets of types.
 */
using System;

namespace TalvaRel  {
    public class Objects {
        public static bool IsNumeric(object value) {
            return (value is Int16 || value is Int32 || value is Int64 || value is Double || value is Single || value is Decimal);
        }

        public static bool IsBoolean(object value) {
            return value is Boolean;
        }

        public static bool IsDateTime(object value) {
            return value is DateTime;
        }

        public static bool IsGuid(object value) {
            return value is Guid;
        }
        /// <summary>
        /// Returns true for null and for every type outside the other four tests, not only strings;
        /// Byte and the unsigned integers land here because IsNumeric omits them.
        /// </summary>
        public static bool IsString(object value) {
			if (IsNumeric(value))
				return false;
			if (IsBoolean(value))
				return false;
			if (IsDateTime(value))
				return false;
			if (IsGuid(value))
				return false;

			return true;
        }
    }
}
