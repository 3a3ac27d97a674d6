// Stand-in helper for Unity's math types' ToString (math only; no engine): formats floats as Unity's Mono runtime does.
using System;
using System.Globalization;

namespace UnityEngine {
	internal static class MathFormat {
		// Mono rounds a float to 7 significant digits, then rounds halves away from zero and never prints "-0.0";
		// going through decimal does the same.
		internal static string F(float value, string format) {
			CultureInfo c = CultureInfo.InvariantCulture;
			if (float.IsNaN(value) || float.IsInfinity(value) || Math.Abs(value) >= 7.9e27f) {
				return value.ToString(format, c);
			}
			try {
				return ((decimal)value).ToString(format, c);
			} catch (FormatException) {
				return value.ToString(format, c);
			}
		}
	}
}
