/*
 * Page margins read from the JSON keys left, top, right and bottom, which the attributes let
 * Json.NET assign despite the private setters.
 */
using System.Drawing.Printing;
using Newtonsoft.Json;

namespace PrintLibrary
{
	public class PrintMargin
	{
		[JsonProperty(PropertyName = "bottom")]
		public int Bottom
		{
			get;
			private set;
		}

		[JsonProperty(PropertyName = "left")]
		public int Left
		{
			get;
			private set;
		}

		[JsonProperty(PropertyName = "right")]
		public int Right
		{
			get;
			private set;
		}

		[JsonProperty(PropertyName = "top")]
		public int Top
		{
			get;
			private set;
		}

		/// <summary>
		/// Copies all four sides into a new Margins object; PrintFile then zeroes its right and
		/// bottom.
		/// </summary>
		public Margins ToMargins()
		{
			return new Margins
			{
				Bottom = Bottom,
				Left = Left,
				Right = Right,
				Top = Top
			};
		}
	}
}
