/*
 * Converts loosely typed values, such as database column values, into int, double, DateTime and
 * bool. Each nullable variant maps null and DBNull to null and otherwise delegates to
 * System.Convert. Each non-nullable variant calls its nullable twin and turns null into the type's
 * default (0, 0.0, DateTime.MinValue, false).
 */
namespace Talbetra.Flash.Common.Extension {
	public static class ObjectExtension {

		public static int ToInt(this object value) => value.ToIntNullable().GetValueOrDefault();

		/// <summary>
		/// Only null and DBNull are absorbed; Convert still throws for values it cannot convert,
		/// such as the string "abc".
		/// </summary>
		public static int? ToIntNullable(this object value) => value == null || value is System.DBNull ? default(int?) : System.Convert.ToInt32(value);

		public static double ToDouble(this object value) => value.ToDoubleNullable().GetValueOrDefault();

		public static double? ToDoubleNullable(this object value) => value == null || value is System.DBNull ? default(double?) : System.Convert.ToDouble(value);

		public static System.DateTime ToDateTime(this object value) => value.ToDateTimeNullable().GetValueOrDefault();

		public static System.DateTime? ToDateTimeNullable(this object value) => value == null || value is System.DBNull ? default(System.DateTime?) : System.Convert.ToDateTime(value);

		public static bool ToBoolean(this object value) => value.ToBooleanNullable().GetValueOrDefault();

		public static bool? ToBooleanNullable(this object value) => value == null || value is System.DBNull ? default(bool?) : System.Convert.ToBoolean(value);

	}

}
