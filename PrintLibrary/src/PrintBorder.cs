/*
 * Border style read from JSON; the attributes let Json.NET fill the private setters. Red, Green
 * and Blue feed Color.FromArgb, and Width sets the pen.
 */
using Newtonsoft.Json;

namespace PrintLibrary
{
	public class PrintBorder
	{
		[JsonProperty(PropertyName = "blue")]
		public int Blue
		{
			get;
			private set;
		}

		[JsonProperty(PropertyName = "green")]
		public int Green
		{
			get;
			private set;
		}

		[JsonProperty(PropertyName = "red")]
		public int Red
		{
			get;
			private set;
		}

		[JsonProperty(PropertyName = "width")]
		public int Width
		{
			get;
			private set;
		}
	}
}
