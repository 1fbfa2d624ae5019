/*
 * Reads a docket header from a line-based text stream and can render it back as text. Parse takes
 * the already-read "time ~ date" first line, then reads a docket number line followed by Person
 * lines. It stops at the first line ManualBookmark.IsManualBookmark accepts, which is parsed,
 * stored on the docket and consumed. lineCounter is passed by ref and grows by one per line read.
 */
using System.Collections.Generic;
using System;

namespace NorvaLia
{
	class Docket
	{
		public Docket()
		{
		}

		private string _number;
		private TimeSpan _time = new TimeSpan();
		private DateTime _date = new DateTime();
		private List<Person> _persons = new List<Person>();
    private List<ManualBookmark> _manualBookmarks = new List<ManualBookmark>();

		public string Number
		{
			get{ return _number; }
			set{ _number = value; }
		}

		public TimeSpan Time
		{
			get{ return _time; }
			set{ _time = value; }
		}

		public DateTime Date
		{
			get{ return _date; }
			set{ _date = value; }
		}

		public List<Person> Persons
		{
			get{ return _persons; }
		}

    public List<ManualBookmark> ManualBookmarks
    {
      get { return _manualBookmarks; }
    }

		public String Text
		{
			get { return GetText(); }
		}

    #region Methods
    /// <summary>
    /// Retrieves text string of the Docket beginning
    /// </summary>
    /// <returns></returns>
    private string GetText()
    {
      string ret = Time.ToString() + " ~ " + Date.ToString() + "\n";
      ret += ("Docket No.: " + Number + "\n");

      for (int i = 0; i < _persons.Count; ++i)
      {
        ret += (Persons[i].Type + " : " + Persons[i].Name + "\n");
      }
      return ret;
    }

    public static Docket Parse(System.IO.StreamReader reader, string lineFirst, ref int lineCounter)
    {
      Docket docket = new Docket();

      string[] splitToken = lineFirst.Split(new char[] { '~' });
      if (splitToken.Length < 2)
      {
        throw new TxtParseException("Invalid first line of Docket");
      }

      string time = splitToken[0].Trim();
      // Short times are read as minutes and seconds: "12:30" becomes "00:12:30", which
      // TimeSpan.Parse reads as 12 minutes 30 seconds rather than 12 hours 30 minutes.
      if (time.Length <= 5)
        time = "00:" + time;
      docket.Time = TimeSpan.Parse(time);
      docket.Date = DateTime.Parse(splitToken[1].Trim());

      int i = 2;
      
		  while(!reader.EndOfStream)
		  {
        string lineNext = reader.ReadLine();
        lineCounter++;

        // have we hit a manual bookmark - end of docket fields?
        if (ManualBookmark.IsManualBookmark(lineNext))
        {
          ManualBookmark mb = ManualBookmark.Parse(lineNext);
          docket.ManualBookmarks.Add(mb);
          return docket;
        }

        if (i == 2)
        {
          splitToken = lineNext.Split(new char[] { ':' });
          if (splitToken.Length != 2)
            throw new TxtParseException("Invalid second line of Docket");
          // Exactly one colon is required, and the text after it is kept untrimmed, so "Docket
          // No.: 123" gives " 123".
          docket.Number = splitToken[1];
        }
        else
        {
          docket.Persons.Add(Person.Parse(lineNext));
        }
          
        // in case I don't hit a manual bookmark!
        if (++i > 8)
          return docket;
		  }

		  // Reached only when the stream ends before a bookmark line or the line limit.
		  throw new TxtParseException("Unexpected end of file during parsing Docket");
    }
    #endregion Methods
	}
}
