/*
 * Holds a display name with an integer data value and an optional bitrate, and shows only the name
 * when listed.
 */
namespace Configurator
{
	internal class ComboBoxItem
	{
		public ComboBoxItem(string name, int data)
		{
			_name = name;
			_data = data;
		}

		public ComboBoxItem(string name, int data, int bitrate)
		{
			_name = name;
			_data = data;
			_bitrate = bitrate;
		}

		private readonly string _name;
		private readonly int _data;
		private readonly int _bitrate;
		
		public string Name
		{
			get { return _name; }
		}
		
		public int Data
		{
			get { return _data; }
		}
		
		public int Bitrate
		{
			get { return _bitrate; }
		}

		/// <summary>
		/// List controls call ToString for the visible text, so Data and Bitrate stay hidden.
		/// </summary>
		public override string ToString()
		{
			return _name;
		}
	}
}
