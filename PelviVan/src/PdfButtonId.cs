/*
 * Identifies a button by its mcid and page, with value equality over both fields and a readable
 * form like "Pg 3 mcid 12".
 */
using System;

namespace PelviVan
{
  class PdfButtonId : IEquatable<PdfButtonId>
  {
    internal int mcid;
    internal int page;

    internal PdfButtonId(int mcid_parm, int page_parm)
    {
      mcid = mcid_parm;
      page = page_parm;
    }
    public override string ToString()
    {
      return string.Format("Pg {0} mcid {1}", page, mcid);
    }

    #region IEquatable
    bool IEquatable<PdfButtonId>.Equals(PdfButtonId other)
    {
      return mcid == other.mcid && page == other.page;
    }
    /// <summary>
    /// Null compares unequal through object.Equals; any object of another type throws
    /// InvalidCastException instead of returning false.
    /// </summary>
    public override bool Equals(object obj)
    {
     if (obj == null) 
       return base.Equals(obj);
     if(!(obj is PdfButtonId))
       throw new InvalidCastException();

     return ((IEquatable<PdfButtonId>)this).Equals(obj as PdfButtonId);
    }
    /// <summary>
    /// Hashes mcid only, so equal ids always share a hash; ids differing just by page share a hash
    /// but still compare unequal.
    /// </summary>
    public override int GetHashCode()
    {
       return mcid.GetHashCode();
    }
    /// <summary>
    /// Delegates to Equals on the left operand, so that operand must not be null.
    /// </summary>
    public static bool operator == (PdfButtonId button1, PdfButtonId button2)
    {
       return button1.Equals(button2);
    }
    public static bool operator != (PdfButtonId button1, PdfButtonId button2)
    {
       return !button1.Equals(button2);
    }
    #endregion
  }
}
