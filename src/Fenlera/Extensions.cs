using System;
using UnityEngine;
using UnityEngine.UI;

namespace Fenlera
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Whether the object is active in the scene, its parents included.
		/// </summary>
		public static bool IsActivated(this GameObject gameObject)
		{
			return gameObject.activeInHierarchy;
		}
	}

	public static class GraphicExtensions
	{
		public static void SetAlpha(this Graphic graphic, float alpha)
		{
			Color color = graphic.color;
			color.a = alpha;
			graphic.color = color;
		}
	}

	public static class RectTransformExtensions
	{
		/// <summary>
		/// The rectangle's size in its parent's units, with its own scale applied.
		/// </summary>
		public static Vector2 GetRealSizeForRectTransform(this RectTransform rectTransform)
		{
			Rect rect = rectTransform.rect;
			return new Vector2(rect.width * rectTransform.localScale.x, rect.height * rectTransform.localScale.y);
		}
	}

	public static class DateTimeExtensions
	{
		/// <summary>
		/// The local time zone's offset from UTC at that date.
		/// </summary>
		public static TimeSpan GetUtcOffset(this DateTime date)
		{
			return TimeZoneInfo.Local.GetUtcOffset(date);
		}
	}

	public static class IntExtensions
	{
		/// <summary>
		/// The English ordinal: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st, …
		/// </summary>
		public static string ToOrdinalString(this int number)
		{
			int lastTwo = number % 100;
			if (lastTwo >= 11 && lastTwo <= 13)
			{
				return number + "th";
			}
			switch (number % 10)
			{
				case 1:
					return number + "st";
				case 2:
					return number + "nd";
				case 3:
					return number + "rd";
				default:
					return number + "th";
			}
		}
	}

	public static class ScreenUtils
	{
		/// <summary>
		/// A high-density screen, which gets previews at twice the resolution.
		/// </summary>
		public static bool IsRetina()
		{
			return Screen.dpi >= 300f;
		}
	}

	public static class ColorHelper
	{
		/// <summary>
		/// A colour as #RRGGBB or #RRGGBBAA, the # optional.
		/// </summary>
		public static bool IsHexColorValid(string hex)
		{
			if (string.IsNullOrEmpty(hex))
			{
				return false;
			}
			string digits = hex.TrimStart('#');
			if (digits.Length != 6 && digits.Length != 8)
			{
				return false;
			}
			foreach (char c in digits)
			{
				if (!Uri.IsHexDigit(c))
				{
					return false;
				}
			}
			return true;
		}

		public static Color HexToColor(string hex)
		{
			string digits = hex.TrimStart('#');
			byte alpha = digits.Length == 8 ? Convert.ToByte(digits.Substring(6, 2), 16) : (byte)255;
			return new Color32(Convert.ToByte(digits.Substring(0, 2), 16), Convert.ToByte(digits.Substring(2, 2), 16), Convert.ToByte(digits.Substring(4, 2), 16), alpha);
		}
	}
}
