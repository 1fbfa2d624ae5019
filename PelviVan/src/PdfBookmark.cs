/*
 * Holds one bookmark entry and orders bookmarks by offset, then seconds, page, name, index and
 * tooltip, so sorting puts lower offsets first and each later field only breaks ties.
 */
using System;

namespace PelviVan
{
  class PdfBookmark : IComparable<PdfBookmark>
  {
    internal int      offset  = 0;
    internal double   seconds = 0;
    internal int      page    = -1;
    internal string   name    = string.Empty;
    internal int      index   = 0;
    internal string   tooltip = string.Empty;

    /// <summary>
    /// E.g. two bookmarks both at offset 10 with seconds 2.0 and 3.5: the 2.0 one sorts first.
    /// </summary>
    int IComparable<PdfBookmark>.CompareTo(PdfBookmark obj)
    {
      int cmp = offset.CompareTo(obj.offset);
      if(cmp == 0)
        cmp = seconds.CompareTo(obj.seconds);
      if (cmp == 0)
        cmp = page.CompareTo(obj.page);
      if (cmp == 0)
        cmp = name.CompareTo(obj.name);
      if (cmp == 0)
        cmp = index.CompareTo(obj.index);
      if (cmp == 0)
        cmp = tooltip.CompareTo(obj.tooltip);
      return cmp;
    }
  }
}
