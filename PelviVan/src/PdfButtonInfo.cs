/*
 * Describes one button by name, offset, seconds and a time that ToString reads as a UTC Windows
 * file time, printing seconds to one decimal.
 */
using System;

namespace PelviVan
{
  class PdfButtonInfo
  {
    public double seconds   = 0;
    public int    offset    = 0;
    public string name      = null;
    public UInt64 time      = 0;
    public override string ToString()
    {
      DateTime date = DateTime.FromFileTimeUtc((long)time);
      return string.Format("([{0}] {1} {2:F1} {3:yyyy.MM.dd HH:mm:ss.f})", name, offset, seconds, date);
    }
  }
}
