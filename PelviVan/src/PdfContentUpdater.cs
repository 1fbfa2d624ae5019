/*
 * Rewrites a PDF so that marked placeholder drawings become push buttons that play a media clip
 * from a set point, and adds outline entries that do the same. Process drives a fixed order on one
 * shared PdfReader. ProcessTreeID reads the structure tree's ParentTree into _controls, keyed by
 * marked-content id and page. ProcessInput parses every page's content stream, follows the
 * transformation matrix to record each placeholder's rectangle, drops its Do operators and writes
 * the content back into the reader. Update then copies those pages through PdfCopy, adding a
 * hidden screen annotation with the media, the buttons and the bookmarks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using PelviVan.Properties;
using System.IO;
using System.Globalization;
using System.Threading;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Rectangle = iTextSharp.text.Rectangle;

namespace PelviVan
{
	internal class PdfContentUpdater
	{
		/// <summary>
		/// Set by ProcessTreeID when a structure element's K differs from its position in the
		/// page's ParentTree array; cleared at the start of each Process call.
		/// </summary>
		public bool _bWasUnexpCond = false;

		/// <summary>
		/// A structure element whose Alt text begins with this string marks a placeholder, and the
		/// integer right after it is the bookmark index used as the key into the shapes table.
		/// </summary>
		static readonly string GuidInPdf = "12FC3F62-1AF8-4c04-84DB-4D37D5474FF7";

		/// <summary>
		/// Player size in points, used for the screen annotation and passed into every generated
		/// script; audio gets a height of 1.
		/// </summary>
		const int playerWidth = 400;
		const int playerHeightVideo = 300;
		const int playerHeightAudio = 1;

		/// <summary>
		/// May be null, in which case LogFunc discards every message.
		/// </summary>
		StringBuilder _sbLog; 
		public void LogFunc( string sMess)
		{
			if( _sbLog != null)
			{
				_sbLog.AppendLine( sMess);
			}
		}

		/// <summary>
		/// Reset leaves one base state here; q pushes a copy of the top state and Q pops it, so
		/// TopGS always holds the matrix in force at the current operator.
		/// </summary>
		Stack<GraphicState> _gsStack = new Stack<GraphicState>();
		/// <summary>
		/// Maps content operators to handlers; any operator not listed here is still copied to the
		/// output but changes no state.
		/// </summary>
		Dictionary<String, CommandDelegate> _commands = new Dictionary<string, CommandDelegate>();
		PdfReader _reader;
		/// <summary>
		/// One-based page number read by the handlers when they build PdfButtonId keys.
		/// </summary>
		int _pageIndex;
		int _iCmndInPage;
		/// <summary>
		/// Dictionary of the page being parsed, used to resolve Properties and XObject resources by
		/// name.
		/// </summary>
		PdfDictionary _pageDict;
		PdfWriterProgressEvent _progressEvent;
		/// <summary>
		/// Shape whose marked-content sequence is open; non-null only between a matching BDC and
		/// its EMC.
		/// </summary>
		PdfInlineShape _currentShape;
		/// <summary>
		/// Every placeholder found, keyed by (marked-content id, page) from the structure tree, or
		/// by (1000000 plus a running count, page) for forms painted outside marked content.
		/// </summary>
		Dictionary<PdfButtonId,PdfInlineShape> _controls 
			= new Dictionary<PdfButtonId,PdfInlineShape>();
		PdfOutline _rootOutline;
		/// <summary>
		/// True inside a matched marked-content sequence; while set, ProcessContent leaves every Do
		/// out of the output.
		/// </summary>
		bool _skipMode;
		/// <summary>
		/// One-shot flag, set by the EMC that closes a match or by a standalone Do of a placeholder
		/// form; ProcessContent clears it after that single operator.
		/// </summary>
		bool _skipOnlyCurr;
		bool _IsEmbedded = true;
		bool _UseVideo;
		/// <summary>
		/// Net q/Q depth inside skip mode, set back to 0 when the one-shot flag is handled.
		/// </summary>
		int _applyQ;
		/// <summary>
		/// Names of Form XObjects first painted inside a matched sequence. Later Do operators with
		/// the same name, on any page, are treated as placeholders too, since the table is only
		/// renewed in Process.
		/// </summary>
		Hashtable _asOurXObjNames;
		/// <summary>
		/// Counts placeholder form paints across the document. It numbers the shapes made for
		/// paints outside marked content and is offset by 1000000 in their keys to keep them apart
		/// from real marked-content ids.
		/// </summary>
		int _iBmNumb;
		/// <summary>
		/// Extra detail gathered by the handlers for the log line of the current operator; emptied
		/// before each operator.
		/// </summary>
		string _sAddInfoForLog = "";

		readonly NorvaLia.LogPDF _logPdf;

		public PdfContentUpdater()
		{
			// Sends the PDF dump output into this instance's log buffer.
			_logPdf = new NorvaLia.LogPDF( delegate(string sMess) { LogFunc( sMess); } );

			NorvaLia.LogPDF.CommentsAboutPdf();			
	
			_commands.Add("q", PushGraphicState);
			_commands.Add("Q", PopGraphicState);
			_commands.Add("cm", ModifyCurrentTransformationMatrix);
			_commands.Add("gs", ProcessGraphicsStateResource);
			_commands.Add("re", AddRectangle);
			_commands.Add("Do", PaintXObject);
			_commands.Add("BDC", BeginMarkedContent);
			_commands.Add("EMC", EndMarkedContent);
		}

		/// <summary>
		/// Called at the start of each page's content so that no matrix, open shape or skip flag
		/// carries over from the previous page.
		/// </summary>
		public void Reset()
		{
			_gsStack.Clear();
			_gsStack.Push(new GraphicState());
			_currentShape = null;
			_skipMode = false;
			_skipOnlyCurr = false;
		}

		public GraphicState TopGS
		{
			get { return _gsStack.Peek(); }
		}

		/// <summary>
		/// Copies a dictionary's entries into a Hashtable keyed by PdfName; any other object gives
		/// null.
		/// </summary>
		public static object GetInternalPdfObjInfo( object obj)
		{
			PdfDictionary dict = obj as PdfDictionary;
			if( dict != null)
			{
				Hashtable tbl = new Hashtable();
				foreach (PdfName key in dict.Keys)
				{
					tbl.Add( key, dict.Get( key));
				}
				return tbl;
			}

			return null;
		}

		void LogPdfBookmarks( string sTitle)
		{
			LogFunc( "");
			LogFunc( sTitle);
			_logPdf.LogDictEn( _controls.GetEnumerator(), "", 1, false);
			LogFunc( "");
		}

		public bool Preprocess(string infn)
		{
			return true;
		}
		/// <summary>
		/// The order matters: ProcessTreeID must fill _controls before ProcessInput matches MCIDs
		/// against it, and ProcessInput must rewrite the page contents before Update imports the
		/// pages. The reader is closed in finally even if a step throws.
		/// </summary>
		public void Process(string infn, string outfn, string mediaFile, bool bIsEmbedded, bool bHasVideo, Dictionary<int,PdfButtonInfo> shapes, PdfWriterProgressEvent progressEvent, StringBuilder sbLog)
		{
			_sbLog = sbLog;
			LogFunc( "--- PdfContentUpdater internal log. ---");
			_UseVideo = bHasVideo;
			_IsEmbedded = bIsEmbedded;
			_bWasUnexpCond = false;

			using (FileStream stream = new FileStream(infn, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				_reader = new PdfReader(stream);
				try
				{
					LogFunc( "Bookmarks in doc.");
					_logPdf.LogDictEn( shapes.GetEnumerator(), "", 1, false);
					LogFunc( "");

					_logPdf.LogPdfReader( _reader); LogFunc( "");

					ProcessTreeID();
					LogPdfBookmarks( "Bookmarks in PDF - table after ProcessTreeID.");

					_asOurXObjNames = new Hashtable();
					_iBmNumb = 0;
					ProcessInput();
					LogPdfBookmarks( "Bookmarks in PDF - table after ProcessInput.");

					_progressEvent = progressEvent;
					Update(outfn, mediaFile, shapes);
					LogPdfBookmarks( "Bookmarks in PDF - table after Update.");
				}
				finally { _reader.Close(); _reader = null; } 
			}
		}
		
		/// <summary>
		/// Maps a control rectangle from the unrotated page into the viewer's rotated orientation.
		/// For example, on a 612 x 792 page turned 180 degrees, the control (100,700,120,680)
		/// becomes (512,92,492,112). At 90 degrees the same control becomes (700,512,680,492). Any
		/// other rotation keeps a copy of the input.
		/// </summary>
		private Rectangle CalculateRect(int pageRotation, Rectangle rectPage, Rectangle rectControl)
		{
			Rectangle rect;
			switch (pageRotation)
			{
			case 180:
				rect = new Rectangle(rectPage.Right - rectControl.Left, rectPage.Top - rectControl.Bottom, rectPage.Right - rectControl.Right, rectPage.Top - rectControl.Top);
				break;
			case 90:
				rect = new Rectangle(rectControl.Bottom, rectPage.Right - rectControl.Left, rectControl.Top, rectPage.Right - rectControl.Right);
				break;
			case 270:
				rect = new Rectangle(rectPage.Top - rectControl.Bottom, rectControl.Left, rectPage.Top - rectControl.Top, rectControl.Right);
				break;
			default:
				rect = new Rectangle(rectControl);
				break;
			}

			return rect;
		}

		private void DoNothing()
		{ }

		public void Update(string outfn, string mediaFile, Dictionary<int, PdfButtonInfo> shapes)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			Thread myThread = new Thread( new ThreadStart( DoNothing));
			culture = myThread.CurrentCulture;
			myThread.Interrupt();
			int N = _reader.NumberOfPages;
			Rectangle rectangle = _reader.GetPageSize(1);
			float width = rectangle.Width;
			float height = rectangle.Height;
			// The output document starts with page 1's rotated size; PdfCopy takes each imported
			// page's own size as it is added.
			Document pdfDoc = new Document(_reader.GetPageSizeWithRotation(1));
			// No iTextSharp build has the writer's progress event: the output stream reports the share
			// written of the pages and the embedded movie instead.
			PdfCopy pdfCopy = new PdfCopy(pdfDoc, new ProgressStream(outfn, _reader.FileLength + (_IsEmbedded ? new FileInfo(mediaFile).Length : 0), _progressEvent));
			pdfDoc.Open();
			try
			{
				// Set once per instance; AddBookmarkToPdf makes the same check, so both share one
				// outline root.
				if (_rootOutline == null)
				{
					_rootOutline = pdfCopy.DirectContent.RootOutline;
					pdfCopy.ViewerPreferences = PdfWriter.PageModeUseOutlines;
				}
				PdfContentByte overContent = pdfCopy.DirectContent;
				Rectangle rectPage;
				int pageRotation;
				PdfImportedPage importedPage;
				PdfCopy.PageStamp pageStamp;
				Rectangle rect;
				for (int index = 1; index <= N; index++)
				{
					Rectangle rectRotated = _reader.GetPageSizeWithRotation(index);
					rectPage = _reader.GetPageSize(index);
					pageRotation = rectRotated.Rotation;
					importedPage = pdfCopy.GetImportedPage(_reader, index);
					pageStamp = pdfCopy.CreatePageStamp(importedPage);
					// The media annotation is placed on page 1 only, and each button's script
					// plays that one clip.
					if (index == 1)
					{
						AddMovieToPdf(pdfCopy, pageStamp, mediaFile, "myClip", "myScreen");
					}

					if( index == 1 && NorvaLia.Options.m_intOpts[ NorvaLia.OptionsValue.StartRecordingButtonInShowMovie] != 0)
					{
						// A 20 x 20 box at the page's top-left corner, turned to match the page
						// rotation.
						rect = CalculateRect( pageRotation, rectPage,
							new Rectangle( rectPage.Left, rectPage.Top, 
								rectPage.Left + 20, rectPage.Top - 20));

						this.AddButtonToPdf( Resources.PdfStartRecoding, 0.0, Resources.PdfStartRecoding, 
							pageRotation, pdfDoc, pdfCopy, pageStamp, rect);
					}

					foreach (var control in _controls)
					{
						// Only placeholders that the content parse actually met on this page, and
						// whose index has an entry in shapes, get a button; the rest keep no
						// visible control.
						if ( control.Key.page == index && control.Value.found)
						{
							var shape = control.Value;
							if( shapes.ContainsKey( shape.index))
							{
								PdfButtonInfo bmInfo = shapes[ shape.index];
								shape.offset     = bmInfo.offset;
								shape.seconds    = bmInfo.seconds;
								shape.name       = bmInfo.name;
								// The time value is read as a Windows file time in UTC and shown
								// in the tooltip in the culture obtained above.
								DateTime dt = DateTime.FromFileTimeUtc( (long) bmInfo.time);
								shape.tooltip    = string.Format( Resources.PDFBookmarkTooltip, bmInfo.name, dt.ToString( culture));

								rect = CalculateRect(pageRotation, rectPage, shape.rect);

								this.AddButtonToPdf(shape, pageRotation, pdfDoc, pdfCopy, pageStamp, rect);
							}
						}
					}
					pdfCopy.AddPage(importedPage);
				}

				// Entries are ordered by PdfBookmark's own comparison, not by insertion. Adding
				// two that compare equal makes Add throw ArgumentException.
				SortedDictionary<PdfBookmark, string> allBm = new SortedDictionary<PdfBookmark, string>();
				int bmIndex = 0;
				PdfBookmark bmStart = new PdfBookmark();
				bmStart.offset   = 0;
				bmStart.seconds  = 0.0;
				bmStart.index    = bmIndex++;
				bmStart.name     = Resources.PdfStartRecoding;
				allBm.Add( bmStart, Resources.PdfStartRecoding);
				// Every entry of _controls becomes a bookmark, including those that got no button
				// above.
				foreach ( KeyValuePair<PdfButtonId, PdfInlineShape> control in _controls)
				{
					PdfBookmark bmInfo = new PdfBookmark();
					bmInfo.offset    = control.Value.offset;
					bmInfo.seconds   = control.Value.seconds;
					bmInfo.name      = control.Value.name;
					bmInfo.page      = control.Key.page - 1; // pageNum counts from 0
					bmInfo.index     = bmIndex++;
					allBm.Add( bmInfo, control.Value.name);
				}
				foreach (var bm in allBm)
				{
					this.AddBookmarkToPdf( bm.Key, pdfCopy, bm.Value);
				}
			}
			finally
			{
				if( pdfDoc != null)
				{
					pdfDoc.Close();
				}
			}
		}

		/// <summary>
		/// Button for the start of the recording. The time goes to the script as the play position,
		/// and page -1 keeps the script from changing page. The field name is "button" plus the
		/// given name.
		/// </summary>
		private void AddButtonToPdf( string buttonName, double time, string tooltip,
			int rotation, Document doc, PdfWriter writer, PdfCopy.PageStamp stamp, Rectangle rect)
		{
			PushbuttonField newField = new PushbuttonField( writer,	rect, "button" + buttonName);
			newField.FontSize = 0f;
			newField.Rotation = rotation;
			newField.Layout = PushbuttonField.LAYOUT_ICON_ONLY;
			newField.Image = iTextSharp.text.Image.GetInstance( Resources.PlayButton);
            PdfFormField field = newField.Field;
			field.UserName = tooltip;
			field.Action = PdfAction.JavaScript( CreateJavaScript(time, PdfContentUpdater.playerWidth, _UseVideo ? PdfContentUpdater.playerHeightVideo : PdfContentUpdater.playerHeightAudio, 0, -1), writer);
			stamp.AddAnnotation(field);
		}
        /// <summary>
        /// The shape's offset selects the script: 0 plays from seconds, a negative or positive
        /// value chooses one of the two resource scripts. The field is named "button" plus the
        /// shape index.
        /// </summary>
        private void AddButtonToPdf(PdfInlineShape shape, int rotation, Document doc, PdfWriter writer, PdfCopy.PageStamp stamp, Rectangle rect)
		{
			PushbuttonField newField = new PushbuttonField( writer, rect, "button" + shape.index.ToString());
			newField.FontSize = 0f;
			newField.Rotation = rotation;
			newField.Layout = PushbuttonField.LAYOUT_ICON_ONLY;
			newField.Image = iTextSharp.text.Image.GetInstance(Resources.PlayButton);
            PdfFormField field = newField.Field;
			field.UserName = shape.tooltip;
			field.Action = PdfAction.JavaScript( CreateJavaScript(shape.seconds, PdfContentUpdater.playerWidth, _UseVideo ? PdfContentUpdater.playerHeightVideo : PdfContentUpdater.playerHeightAudio, shape.offset, -1), writer);
			stamp.AddAnnotation(field);
		}

		private void AddBookmarkToPdf( PdfBookmark bm, PdfWriter writer, string name)
		{
			if (_rootOutline == null)
			{
				_rootOutline = writer.DirectContent.RootOutline;
				writer.ViewerPreferences = PdfWriter.PageModeUseOutlines;
			}
			// Unlike the buttons, the bookmark script first sets the viewer's zero-based page, so
			// choosing it moves to the bookmark's page.
			PdfAction action = PdfAction.JavaScript( CreateJavaScript(bm.seconds, PdfContentUpdater.playerWidth, _UseVideo ? PdfContentUpdater.playerHeightVideo : PdfContentUpdater.playerHeightAudio, bm.offset, bm.page), writer);
			new PdfOutline(_rootOutline, action, name);
		}

		private void AddMovieToPdf(PdfWriter pdfWriter, PdfCopy.PageStamp stamp, string fileName, string nameMovie, string nameAnnotation)
		{
			PdfFileSpecification fs = null;
			
			if ( _IsEmbedded == true)
			{
				// As on the internal path, the name carries the extension the player needs to start the codec.
				fs = PdfFileSpecification.FileEmbedded(pdfWriter, fileName, _UseVideo ? "movie.wmv" : "movie.wma", null);
			}
			else
			{
				// Not embedded: the annotation only refers to the media by the given path or URL,
				// so the file must be reachable when the PDF is viewed.
				fs = PdfFileSpecification.Url(pdfWriter, fileName);
			}

			string mime = _UseVideo ? "{E2BB481F-AF3D-4c6e-90E0-B099972D7C1D}video/x-ms-wmv" : "{E2BB481F-AF3D-4c6e-90E0-B099972D7C1D}audio/x-ms-wma";
            // The screen sits at the page origin with the player's size. It is flagged hidden and
            // printable, and it carries the clip name and the title given by the caller.
            PdfAnnotation annot = PdfAnnotation.CreateScreen(pdfWriter, new Rectangle(PdfContentUpdater.playerWidth, _UseVideo ? PdfContentUpdater.playerHeightVideo : PdfContentUpdater.playerHeightAudio), nameMovie, fs, mime, false);
			annot.Title = nameAnnotation;
			annot.Flags = PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_HIDDEN;
			stamp.AddAnnotation(annot);
		}

		/// <summary>
		/// With type 0, the resource template gets width, height, the seconds and 50. The invariant
		/// culture keeps a decimal point: 12.5 stays "12.5" even where the local culture would
		/// write "12,5". A page of 0 or more adds a leading "this.pageNum=N;" line.
		/// </summary>
		private string CreateJavaScript(double secs, int width, int height, int type, int page)
		{
			string script;
			if( type == 0)
			{
				script = String.Format(Resources.Script, width, height, secs.ToString( CultureInfo.InvariantCulture), 50);
			}
			else if( type < 0)
			{
				script = Resources.ScriptWrongDurationBefore_BIS;
			}
			else
			{
				script = Resources.ScriptWrongDurationAfter_BIS;
			}

			if( page >= 0)
			{
				script = "this.pageNum=" + page + ";\n" + script;
			}

			return script;
		}

		/// <summary>
		/// Each page's content is rewritten and stored back in the reader, so the later
		/// GetImportedPage in Update copies the version without the placeholder paints.
		/// </summary>
		public void ProcessInput()
		{
			int pageCount = _reader.NumberOfPages;
			_pageIndex = 1;
			while (_pageIndex <= pageCount)
			{
				int rotation = _reader.GetPageSizeWithRotation(_pageIndex).Rotation;
				var boxCrop = _reader.GetCropBox(_pageIndex);
				var boxPage = _reader.GetPageSize(_pageIndex);
				_pageDict = _reader.GetPageN(_pageIndex);

				LogFunc( string.Format( "Processing page {0} - {1}",
					_pageIndex, _reader.GetPageOrigRef(_pageIndex).ToString()));
				LogFunc( "");

				byte[] pageContent = _reader.GetPageContent(_pageIndex, _reader.SafeFile);
				byte[] bytes = ProcessContent(pageContent);
				_reader.SetPageContent(_pageIndex, bytes);
				++_pageIndex;
			}
		}

		/// <summary>
		/// Fills _controls from the ParentTree, whose arrays list a page's structure elements by
		/// marked-content id. The pairing of entries with pages rests on the descending enumeration
		/// noted below, counting down from the last page. For example, Alt text of GuidInPdf
		/// followed by "7" at position 3 while page 2 is being counted gives key (3,2) with shape
		/// index 7.
		/// </summary>
		public void ProcessTreeID()
		{
			PdfDictionary dictCatalog = _reader.Catalog;
            _logPdf.LogPdfObject( dictCatalog, "PDF Catalog: ", "", 3);
			NorvaLia.LogPDF.CommentsAboutPdf();

			PdfDictionary dictCatlRoot = dictCatalog.GetAsDict(PdfName.Structtreeroot);
			LogFunc( "");
			_logPdf.LogPdfObject( dictCatlRoot, "PDF Catalog/StructTreeRoot: ", "", 3);
			NorvaLia.LogPDF.CommentsAboutPdf();
			// An untagged PDF has no structure tree: no control comes from it, and the pages are
			// processed without markers.
			if( null == dictCatlRoot)
			{
				return;
			}
		           
			PdfDictionary dictParentTree = dictCatlRoot.GetAsDict(PdfName.Parenttree);
			LogFunc( "");
			_logPdf.LogPdfObject( dictParentTree, "PDF Catalog/StructTreeRoot/ParentTree: ", "", 3);
			// Copied into a Hashtable: its int keys enumerate in descending order, as the count-down of pages below expects.
			Hashtable dictPT = new Hashtable((IDictionary)PdfNumberTree.ReadTree( dictParentTree));
			IDictionaryEnumerator itPT = dictPT.GetEnumerator();
			int iPageNumb = _reader.NumberOfPages;
			LogFunc( ""); LogFunc( string.Format( "PDF pages table, {0} pages.", iPageNumb));
			_logPdf.LogDictEn( itPT, "", 3, true);
			itPT.Reset();
			while (itPT.MoveNext())
			{
				PdfArray aPT = PdfReader.GetPdfObject(itPT.Value as PdfObject) as PdfArray;
				if( null != aPT)
				{
					for( int jj = 0; jj < aPT.Size; ++jj)
					{
						PdfDictionary dictPTKid = PdfReader.GetPdfObject(aPT.GetAsIndirectObject( jj)) as PdfDictionary;
						if( null != dictPTKid)
						{
							if( dictPTKid.Contains(PdfName.Alt))
							{
								string sGuid = dictPTKid.GetAsString(PdfName.Alt).ToUnicodeString();
								if( sGuid.StartsWith( GuidInPdf))
								{
									int iBm;
									// A marker whose suffix is not an integer stops the whole
									// Process call with an exception.
									if( !int.TryParse( sGuid.Substring( GuidInPdf.Length), out iBm))
									{
										throw new Exception( string.Format( 
											"Unexp cond 96G3Z2EJVHVXCJ3J: inv numb in BM [{0}]", sGuid));
									}

									PdfNumber numK = dictPTKid.GetAsNumber(PdfName.K);
									// Elements without K pass; a K that is present but differs
									// from the array position is only logged and flagged, and the
									// element is still stored under the position.
									if( numK != null && numK.IntValue != jj)
									{ 
										_bWasUnexpCond = true;
										LogFunc( string.Format( "Unexp cond YNZJFCB4X1YTZKSM: pg {0}, K={1} != index={2}", iPageNumb, numK.IntValue, jj));
										NorvaLia.EZ_Std.Assert( false);
									}
									NorvaLia.LogPDF.CommentsAboutPdf();
									PdfButtonId id = new PdfButtonId( jj, iPageNumb);
									// If an id repeats on a page, the first entry is kept.
									if( !this._controls.ContainsKey(id))
									{
										PdfInlineShape shape = new PdfInlineShape();
										shape.index = iBm;
										_controls.Add( id, shape);
									}
								}
							}
						}
					}
					// Only entries whose value is an array move the count to the previous page.
					--iPageNumb;
				}
			}
		}

		/// <summary>
		/// Each parse step returns the operands followed by the operator. The raw bytes from the
		/// end of the previous operator to the end of this one are copied unchanged, so a dropped
		/// Do also takes its name operand and the whitespace before it with it. In skip mode only
		/// Do is dropped, so the q, cm, EMC and other operators of a placeholder stay.
		/// </summary>
		public byte[] ProcessContent(byte[] content)
		{
			Reset();

			PrTokeniser parser = new PrTokeniser(content);
			PdfContentParser ps = new PdfContentParser(parser);
			List<PdfObject> operands = new List<PdfObject>();
			ByteBuffer bb = new ByteBuffer();
			int iPrevFilePointer = parser.FilePointer;
			_iCmndInPage = 0;
			while (ps.Parse(operands).Count > 0)
			{
				_sAddInfoForLog = "";
				PdfLiteral command = (PdfLiteral) operands[operands.Count - 1];
				string sCmd = command.ToString();

				ProcessCommand(command, operands);
				int iCurFilePointer = parser.FilePointer;
				// A standalone placeholder Do sets the one-shot flag only outside skip mode, and
				// EMC clears skip mode when it sets the flag, so the two are never set together.
				NorvaLia.EZ_Std.Assert( !(_skipMode && _skipOnlyCurr));
				if( _skipMode || _skipOnlyCurr)
				{
					LogFunc( string.Format( "Prcs Pg{0}.{1} {2}{3}",
						_pageIndex, _iCmndInPage, 
						_logPdf.CmndDescr( command.ToString()), _sAddInfoForLog));
				}

				if( !_skipMode && !_skipOnlyCurr || "Do" != sCmd)
				{
					bb.Append( content, iPrevFilePointer, iCurFilePointer - iPrevFilePointer);
				}

				// The one-shot flag covers exactly one operator: the closing EMC or the dropped
				// standalone Do.
				if( _skipOnlyCurr)
				{
					_applyQ = 0;
					LogFunc( "");
					_skipOnlyCurr = false;
				}

				iPrevFilePointer = iCurFilePointer;
				_iCmndInPage++;
			}

			return bb.ToByteArray();
		}

		public void ProcessCommand(PdfLiteral command, IList<PdfObject> ops)
		{
			string str = command.ToString();
			if(!_commands.ContainsKey(str))
			{
				return;
			}
            _commands[str](ops);
		}

		public void PushGraphicState(IList<PdfObject> ops)
		{ 
			// The copy clones the matrix, so a cm inside q...Q cannot change the saved state.
			_gsStack.Push(new GraphicState(TopGS));
			if( _skipMode)
			{
				_applyQ++;
			}
		}

		public void PopGraphicState(IList<PdfObject> ops)
		{
			// Reset leaves a single base state, so a Q without a matching q empties the stack and
			// the next use of TopGS throws InvalidOperationException.
			_gsStack.Pop();
			if( _skipMode)
			{
				_applyQ--;
			}
		}

		public void ModifyCurrentTransformationMatrix(IList<PdfObject> ops)
		{
			float a = ((PdfNumber)ops[0]).FloatValue;
			float b = ((PdfNumber)ops[1]).FloatValue;
			float c = ((PdfNumber)ops[2]).FloatValue;
			float d = ((PdfNumber)ops[3]).FloatValue;
			float e = ((PdfNumber)ops[4]).FloatValue;
			float f = ((PdfNumber)ops[5]).FloatValue;

			Matrix m = new Matrix(a, b, c, d, e, f);
			// "cm" concatenates before the current matrix: the new one maps into the old user space.
			TopGS.ctm.Multiply(m, MatrixOrder.Prepend);
		}

		public void ProcessGraphicsStateResource(IList<PdfObject> ops)
		{ }

		/// <summary>
		/// BDC operands are the tag and then the property list. A matching MCID on the current page
		/// opens skip mode for that shape and marks it found, so Update will give it a button.
		/// </summary>
		public void BeginMarkedContent(IList<PdfObject> ops)
		{
			// The property list is inline or, as for optional content, named in the page's
			// Properties resources.
			PdfDictionary dictProps = ops[1] as PdfDictionary;
			if( null == dictProps)
			{
				PdfDictionary dictPageProps = _pageDict.GetAsDict( PdfName.Resources).GetAsDict( PdfName.Properties);
				dictProps = null == dictPageProps ? null : dictPageProps.GetAsDict( ops[1] as PdfName);
			}
			PdfNumber id = null == dictProps ? null : dictProps.GetAsNumber( PdfName.Mcid);
			_sAddInfoForLog += " MCID=" + NorvaLia.EZ_Std.ObjForPrint( id);
			if( null != id)
			{
				PdfButtonId shapeId = new PdfButtonId( id.IntValue, _pageIndex);
				if( this._controls.ContainsKey( shapeId))
				{
					this._currentShape = this._controls[ shapeId];
					this._sAddInfoForLog += " " + this._currentShape.ToString();
					_currentShape.found = true;
					NorvaLia.EZ_Std.Assert( !_skipMode);
					NorvaLia.EZ_Std.Assert( _applyQ == 0);
					_skipMode = true;
				}
			}
		}

		public void EndMarkedContent(IList<PdfObject> ops)
		{
			// Any EMC ends the match, including one that closes a sequence nested inside it.
			_currentShape = null;
			if( _skipMode)
			{
				_skipOnlyCurr = true;
			}
			_skipMode = false;
		}

		/// <summary>
		/// Records the rectangle drawn inside a matched sequence in page user space; a later re in
		/// the same sequence replaces it. For example, "10 20 30 40 re" under a CTM that translates
		/// by (100,200) gives (110,220)-(140,260).
		/// </summary>
		public void AddRectangle(IList<PdfObject> ops)
		{
			if( _currentShape == null)
			{
				return;
			}

			// http://www.adobe.com/devnet/acrobat/pdfs/pdf_reference_archives/PDFReference.pdf
			float x = ((PdfNumber) ops[0]).FloatValue;
			float y = ((PdfNumber) ops[1]).FloatValue;
			float width = ((PdfNumber) ops[2]).FloatValue;
			float height = ((PdfNumber) ops[3]).FloatValue;

			PointF[] points = new PointF[] {
				new PointF(x, y),
				new PointF(width + x, height + y)
			};
			TopGS.ctm.TransformPoints(points);
			_currentShape.rect = new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y);
			this._sAddInfoForLog += " " + this._currentShape.ToString();
		}

		// https://www.adobe.com/content/dam/Adobe/en/devnet/acrobat/pdfs/pdf_reference_1-7.pdf - p. 342
		public void PaintXObject(IList<PdfObject> ops)
		{
			// A Form painted inside a matched sequence marks its name as a placeholder. A later
			// paint of that name outside marked content gets a new shape of its own, and that
			// single Do is dropped. In both cases the shape's rectangle is the form's BBox, mapped
			// by the form's Matrix and then by the CTM.
			PdfName name = ops[ 0] as PdfName;
			NorvaLia.EZ_Std.Assert( null != name);
			string sName = name.ToString();

			this._sAddInfoForLog += " Name=" + sName + 
				( _asOurXObjNames.ContainsKey( sName) ? " (Our)" : " (Unkn)");

			PdfDictionary dictPageRes = _pageDict.GetAsDict( PdfName.Resources);
			NorvaLia.EZ_Std.Assert( null != dictPageRes);
			PdfDictionary dictPageResXObj = dictPageRes.GetAsDict( PdfName.Xobject);
			NorvaLia.EZ_Std.Assert( null != dictPageResXObj);
			PdfStream aXObj = dictPageResXObj.GetAsStream( name);
			NorvaLia.EZ_Std.Assert( null != aXObj);
			PdfName nameType = aXObj.GetAsName( PdfName.TYPE);
			NorvaLia.EZ_Std.Assert( null == nameType || nameType.Equals( PdfName.Xobject)); // optional
			PdfName nameSubtype = aXObj.GetAsName( PdfName.Subtype);
			NorvaLia.EZ_Std.Assert( null != nameSubtype);
			this._sAddInfoForLog += " Subtype=" + nameSubtype.ToString();
			if( !nameSubtype.Equals( PdfName.Form))
			{
				return; // Нас интересут только Form. (Еще есть Image).
			}

			if( _currentShape != null && !_asOurXObjNames.ContainsKey( sName))
			{
				_asOurXObjNames.Add( sName, null);
			}

			if( !_asOurXObjNames.ContainsKey( sName))
			{
				return;
			}

			PdfInlineShape shape = _currentShape;
			if( shape == null)
			{
				// For example, with two earlier placeholder paints, a standalone paint on page 3
				// gets key (1000002, 3) and index 2.
				PdfButtonId shapeId = new PdfButtonId( _iBmNumb + 1000000, _pageIndex);
				NorvaLia.EZ_Std.Assert( _controls.ContainsKey( shapeId) == false);
				shape = new PdfInlineShape();
				shape.index = _iBmNumb;
				shape.found = true;
				_controls.Add( shapeId, shape);
				this._sAddInfoForLog += " Add";
				NorvaLia.EZ_Std.Assert( !_skipMode);
				NorvaLia.EZ_Std.Assert( !_skipOnlyCurr);
				NorvaLia.EZ_Std.Assert( _applyQ == 0);
				_skipOnlyCurr = true;
			}

			// Counts every placeholder paint, inside or outside marked content, so the next
			// standalone shape gets the next index.
			++_iBmNumb;

			// https://www.adobe.com/content/dam/Adobe/en/devnet/acrobat/pdfs/pdf_reference_1-7.pdf - p 406
			PdfArray aBBox = aXObj.GetAsArray(PdfName.Bbox);
			NorvaLia.EZ_Std.Assert( null != aBBox && aBBox.Size == 4);

			float dLowerLeftX = aBBox.GetAsNumber(0).FloatValue;
			float dLowerLeftY = aBBox.GetAsNumber(1).FloatValue;
			float dUpperRightX = aBBox.GetAsNumber(2).FloatValue;
			float dUpperRightY = aBBox.GetAsNumber(3).FloatValue;

			PointF[] points = new PointF[] { 
				new PointF(dLowerLeftX, dLowerLeftY), 
				new PointF(dUpperRightX, dUpperRightY) 
			};

			PdfArray aMatrix = aXObj.GetAsArray(PdfName.Matrix);
			NorvaLia.EZ_Std.Assert( null == aMatrix || aMatrix.Size == 6);
			if ( null != aMatrix)
			{
				Matrix m = new Matrix(aMatrix.GetAsNumber(0).FloatValue,
					aMatrix.GetAsNumber(1).FloatValue,
					aMatrix.GetAsNumber(2).FloatValue, 
					aMatrix.GetAsNumber(3).FloatValue, 
					aMatrix.GetAsNumber(4).FloatValue, 
					aMatrix.GetAsNumber(5).FloatValue);
				// The form matrix maps form space into the user space of the painting content, so
				// it is applied before the CTM.
				m.TransformPoints(points);
			}

			TopGS.ctm.TransformPoints(points);
			
			shape.rect = new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y);
			this._sAddInfoForLog += " " + shape.ToString();
		}
	}

	/// <summary>
	/// Holds only the current transformation matrix, which is all the handlers need to place
	/// rectangles.
	/// </summary>
	internal class GraphicState
	{
		internal Matrix ctm = new Matrix();

		internal GraphicState()
		{ }

		internal GraphicState(GraphicState gs)
		{
			ctm = gs.ctm.Clone();
		}
	} 

	/// <summary>
	/// The output file, raising the progress event with the percent written of the expected size.
	/// </summary>
	internal class ProgressStream : FileStream
	{
		readonly double _expected;
		readonly PdfWriterProgressEvent _progress;
		long _written;
		int _percent = -1;

		internal ProgressStream(string path, double expected, PdfWriterProgressEvent progress) : base(path, FileMode.Create)
		{
			_expected = expected;
			_progress = progress;
		}

		public override void Write(byte[] array, int offset, int count)
		{
			base.Write(array, offset, count);
			_written += count;
			// For example, an expected size of 2,000,000 bytes with 500,000 written gives 25. The
			// event fires only when the whole percent changes, and the first write always fires
			// because _percent starts at -1.
			int percent = (int)Math.Min(100, 100 * _written / _expected);
			if (percent != _percent && _progress != null)
				_progress(0, _percent = percent);
		}
	}

	/// <summary>
	/// One placeholder. index is the key into the button-info table. offset selects the script kind
	/// and seconds the play position. found is set when the page content met it, and rect is its
	/// area in page user space.
	/// </summary>
	internal class PdfInlineShape
	{ 
		internal int index;
		internal double seconds;
		internal int offset;
		internal bool found;

		/// <summary>
		/// Short log form: index, offset, seconds, F or Nf for found, then name, tooltip and
		/// rectangle.
		/// </summary>
		public override string ToString()
		{
			return string.Format( "BM {0} {1} {2:F1} {3} N=[{4}] T=[{5}] {6}",
				index, offset, seconds, found ? "F" : "Nf",
				name, tooltip, NorvaLia.LogPDF.RectForPrint( rect));
		}

		internal Rectangle rect = new Rectangle(0, 0);
		internal string name = string.Empty;
		internal string tooltip = string.Empty;
	}
}
