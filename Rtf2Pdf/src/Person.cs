namespace NorvaLia
{
	class Person
	{
		public Person()
		{

		}

		private string _type = string.Empty;
		private string _name = string.Empty;

		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }

		}

	  #region Methods
    /// <summary>
    /// Will parse a string containing a person and create and return a Person object 
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    public static Person Parse(string line)
    {
      // Type is the text before the first colon and Name everything after it, so "Judge: Smith:
      // Jr" gives Type "Judge" and Name "Smith: Jr".
      int delimit = line.IndexOf(':');
      // A missing colon (-1) or one in column 0 (empty Type) are both rejected.
      if (delimit <= 0)
      {
        throw new TxtParseException("Invalid line of Docket");
      }

      return new Person()
      {
        Type = line.Substring(0, delimit).Trim(),
        Name = line.Substring(delimit + 1).Trim()
      };
    }
    #endregion Methods
	}
}
