using System;
using System.Runtime.InteropServices;

using WelroRex;
using System.IO;

namespace NorvaLia
{
	internal class RtfObjData
	{
        const int STGM_READ = 0x00000000;
        const int STGM_SHARE_DENY_WRITE = 0x00000020;

        [System.Runtime.InteropServices.DllImport("ole32.dll", EntryPoint = "StgOpenStorage")]
        static extern int StgOpenStorage([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string fn, System.IntPtr pstgPriority, int grfMode, System.IntPtr snb, int reserved, out IStorage pStorage);

        [System.Runtime.InteropServices.DllImport("ole32.dll", EntryPoint = "OleLoad")]
        static extern int OleLoad(IStorage pStorage, ref Guid guid, System.IntPtr pSite, out WelroRex.CALRAFENPlayCtrl pObject);

		private byte[] _data;
		private bool _valid;
		private string _name = string.Empty;
		private DateTime _time;
		private ulong _filetime;

		public RtfObjData(byte[] data)
		{
			_data = data;
			_valid = Init();
		}

		private bool Init()
		{
			_name = string.Empty;
			_time = new DateTime();

			int res = 0;
			string tempFile = string.Empty;
			IStorage storage = null;
			CALRAFENPlayCtrl ctrl = null;

			try
			{
				// Find starting position
				bool found = false;
				
				// The stored object starts at the first 0xD0 byte; anything before it is skipped
				// before the rest is written to a temporary file.
				for(int i = 0; i < _data.Length; i++)
				{
					if(_data[i] == 0xD0)
					{
						tempFile = Path.GetTempFileName();

						try
						{
							BinaryWriter bw = new BinaryWriter(new FileStream(tempFile, FileMode.OpenOrCreate));

							// Dump to disk
							bw.Write(_data, i, _data.Length - i);
							bw.Close();
							found = true;
					
							break;
						}
						catch(Exception)
						{
							// If the dump fails, the temp file is removed and the search stops, so
							// Init returns false.
							File.Delete(tempFile);
							break;
						}
					}
				}

				if(!found)
					return false;

                // Use system to load the storage from disk
                // The storage API opens a file by name, which is why the bytes are dumped to disk
                // first.
                res=StgOpenStorage(tempFile, IntPtr.Zero,
                              STGM_SHARE_DENY_WRITE, IntPtr.Zero, 0, out storage);
                if (res < 0)
                    return false;

                // Find object GUID
                Guid guid = System.Runtime.InteropServices.Marshal.GenerateGuidForType(typeof(CALRAFENPlayCtrl));

                // Load data object from the storage
                res = OleLoad(storage, ref guid, IntPtr.Zero, out ctrl);
                if (res >= 0)
                {
                    _name = ((IHCPlayControl)ctrl).Name;
                    _filetime = ((IHCPlayControl)ctrl).Time;
                    // The control's time is a Windows FILETIME, which is converted here to a UTC
                    // DateTime.
                    _time = DateTime.FromFileTimeUtc((long)_filetime);
                }
			}
			catch(Exception)
			{
				// Init returns false; the block below still releases and deletes.
				res = -1;
			}
			finally
			{
				// Every way out, early returns included, releases what was loaded (the storage
				// before its file is deleted) and deletes the temp file.
				if (storage != null)
					System.Runtime.InteropServices.Marshal.ReleaseComObject(storage);
				if (ctrl != null)
					System.Runtime.InteropServices.Marshal.ReleaseComObject(ctrl);

				// Failing to delete the temp file is ignored so it cannot change the result.
				try
				{
					File.Delete(tempFile);
				}
				catch(Exception)
				{
				}
			}

			// True only when the object loaded; otherwise Name stays empty and Time keeps its
			// default.
			return res >= 0;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public bool Valid
		{
			get
			{
				return _valid;
			}
		}

		public DateTime Time
		{
			get
			{
				return _time;
			}
		}

		public ulong FileTime
		{
			get
			{
				return _filetime;
			}
		}
	}
}
