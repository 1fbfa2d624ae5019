using System;

namespace NorvaLia
{
	class ManualBookmark
	{
		public ManualBookmark()
		{

		}

		private TimeSpan _time = new TimeSpan();
		private DateTime _date = new DateTime();
		private string _person = string.Empty;
		private string _note = string.Empty;
    private const string SEPARATOR = " ~ ";
    private bool _dateOnly = false;

		public TimeSpan Time
		{
			get { return _time; }
			set { _time = value; }

		}

		public DateTime Date
		{
			get { return _date; }
			set { _date = value; }

		}

		public string Person
		{
			get { return _person; }
			set { _person = value; }

		}

		public string Note
		{
			get { return _note;}
			set { _note = value; }

		}

		public String Text 
		{
			get { return GetText();}
		}

		public bool IsDateOnly
		{
			get { return _dateOnly;}
		}

    #region Methods
    /// <summary>
    /// Figures out if a line is a manual bookmark or beginning of new docket
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    public static bool IsManualBookmark(string line)
    {
      // A leading tab marks a bookmark; a line that is a date as a whole counts as a date-only
      // bookmark line, as Parse reads it. An empty line is neither.
      DateTime date;
      return (line.Length > 0 && line[0] == '\t') || DateTime.TryParse(line, out date);
    }

    /// <summary>
    /// Will create a manual bookmark from the line passed in.
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
		public static ManualBookmark Parse(string line)
		{
			ManualBookmark mb = new ManualBookmark();

      // Lines not starting with a tab are taken as a bare date and parsed whole, so no time,
      // person or note is set.
      if (line.Length > 0 && line[0] != '\t') // 2 different formats of timestamps - the long and short format of docket bookmarks, just a date in the same as the other bookmarks
      {
        mb._dateOnly = true;
        mb.Date = DateTime.Parse(line);
        return mb;
      }
			// Splitting on every '~' means a note containing '~' is cut at that point, and only
			// the fourth piece is kept.
			string[] splitToken = line.Split(new char[] {'~'});
			if(splitToken.Length < 2)
			{
				throw new TxtParseException("Invalid manual bookmark");
			}

      string time = splitToken[0].Trim();
      // Short times such as "12:34" are taken as minutes:seconds and become "00:12:34"; without
      // the prefix TimeSpan.Parse would read them as hours:minutes.
      if (time.Length <= 5)
        time = "00:" + time;
      mb.Time = TimeSpan.Parse(time);
			mb.Date = DateTime.Parse(splitToken[1].Trim());
			
			// Person and note are optional fields; a line with only time and date still parses.
			if(splitToken.Length >= 3)
			{
				mb.Person = splitToken[2].Trim();
			}
			if(splitToken.Length >= 4)
			{
				mb.Note = splitToken[3].Trim();
			}
			return mb;
		}

    private string GetText()
    {
      return Time.ToString() + SEPARATOR + Date.ToString() + SEPARATOR + Person + SEPARATOR + Note;
    }
    #endregion Methods
	}
}
