/*
 * Converts an RTF file into a PDF. Parse loads the RTF tree, reads the media file's duration and
 * opens the output file. RtfTreeToPdf then walks the tree node by node: it buffers text in
 * _textToAdd, keeps formatting in a stack of RtfState copies, and sends text, pictures and objects
 * either into the current Paragraph or into the pending table held by PdfTableInfo. The PDF
 * document is opened only when the first pard keyword or table start calls ApplyDocProps. Play
 * buttons and hyperlinks are chunks with generic-tag strings, which OnGenericTag turns into
 * push-button fields running JavaScript or into link annotations when iText lays them out. After
 * the walk, a hidden screen annotation for the media file, embedded or referenced, is added and
 * the document is closed.
 */
using Net.Sgoliver.NRtfTree.Core;
using Net.Sgoliver.NRtfTree.Util;

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;

using iTextSharp.text;
using iTextSharp.text.pdf;

using System.Runtime.InteropServices;
using System.Globalization;

using Image = iTextSharp.text.Image;
using Rectangle = iTextSharp.text.Rectangle;
using Font = iTextSharp.text.Font;
using Color = System.Drawing.Color;

namespace NorvaLia
{
	/// <summary>
	/// Serves both as the page-event handler of its own writer and as the IRtf2PdfSteps receiver
	/// that the paragraph and table property parsers call back while parsing keywords.
	/// </summary>
	[ComVisible(false)]
	class RtfParserTree : PdfPageEventHelper, IRtf2PdfSteps
	{
		/// <summary>
		/// Stays true until the first pard keyword or table start. While it is true, text nodes are
		/// skipped and the document is not yet open, so document keywords read in this span decide
		/// the page setup.
		/// </summary>
		bool _header = true;

		string _rtfFN;
		string _pdfFN;
		string _wmFN;
		/// <summary>
		/// Selects AddMovieInternal, which copies the media file into the PDF, or AddMovieExternal,
		/// which only refers to it by path.
		/// </summary>
		bool _IsEmbedded;
		/// <summary>
		/// Sets the height of the movie screen and of the scripted player: 300 points with video, 1
		/// point without.
		/// </summary>
		bool _bHasVideo;

		RtfTree _rtfTree;
		Document _pdfDoc;
		PdfWriter _pdfWriter;

		/// <summary>
		/// Holds clones of the state, pushed on entering a group and popped on leaving it, so
		/// formatting set inside a group ends with that group.
		/// </summary>
		Stack<RtfState> _states = new Stack<RtfState>();
		RtfState _rtfState;

		Color[] _rtfColors;
		RtfFontDef[] _rtfFonts; 

		/// <summary>
		/// The paragraph being filled outside tables; AddParagraph adds it to the document and
		/// replaces it with a new one.
		/// </summary>
		Paragraph _paraLast;
		PdfTableInfo _tableInfo = new PdfTableInfo();

		/// <summary>
		/// Text waits here until a group, keyword or non-hex control flushes it through AddText, so
		/// adjacent text nodes and \' characters share one font.
		/// </summary>
		string _textToAdd = string.Empty;

		/// <summary>
		/// One negative tick marks an unknown duration; GetMediaDuration overwrites it on success.
		/// </summary>
		TimeSpan _mediaDuration = new TimeSpan(-1);

		static CultureInfo ciUser = CultureInfo.CurrentCulture;

		int _buttonNumber = 0;
		/// <summary>
		/// Counters for the progress report over the direct children of the document group.
		/// </summary>
		int _nodesDone = 0;
		int _percentDone = 0;

		Rtf2Pdf _creator;
		/// <summary>
		/// Set on the first bookmark, which also makes the viewer open with the outline panel.
		/// </summary>
		PdfOutline _rootOutline;

		static Dictionary<int, int> _localeHash = new Dictionary<int, int>();
		
		/// <summary>
		/// Tag layout: a bookmark is 'B' + type + delimiter + duration + delimiter + tooltip, and a
		/// link is 'L' + target. For example, type 0, duration 12.5 and tooltip tip give
		/// "B0~\t~12.5~\t~tip".
		/// </summary>
		static string _genericDelim = "~\t~";
		static char _genericTypeBookmark = 'B';
		static char _genericTypeLink = 'L';
		static int _genericLen = _genericDelim.Length;

		public RtfParserTree(string rtfFN, string pdfFN, string wmFile, bool bHasVideo, bool bIsEmbedded)
		{
			_rtfFN = rtfFN;
			_pdfFN = pdfFN;
			_wmFN = wmFile;
			_IsEmbedded = bIsEmbedded;
			_bHasVideo = bHasVideo;

			// Each construction refills the shared static table; the indexer overwrites existing
			// keys, so repeated calls add no duplicates.
			InitLocale();
		}

		/// <summary>
		/// Returns the loader's nonzero code without creating the PDF, or 0 after writing it.
		/// Exceptions propagate to the caller after the output stream is closed.
		/// </summary>
		public int Parse(Rtf2Pdf creator)
		{
			_rtfTree = new RtfTree(creator._convertLog);
			int hr = _rtfTree.LoadRtfFile(_rtfFN);
			if (hr != 0)
				return hr;

			// The result is not checked; on failure the duration stays at one negative tick. An
			// unsupported attribute type throws here, before the output file is created.
			GetMediaDuration();

			RtfTableProps.Init();
			// The fonts folder is %windir%\Fonts; where there is none (Mono on Linux) NORVALIA_FONTS names it.
			FontFactory.RegisterDirectory(Environment.GetEnvironmentVariable("NORVALIA_FONTS") ?? Path.Combine(Path.GetDirectoryName(Environment.SystemDirectory), "Fonts"));

			// The document is not opened here; ApplyDocProps opens it once the page size is known.
			_pdfDoc = new Document();
			FileStream fs = new FileStream(_pdfFN, FileMode.Create);
			try
			{
				_pdfWriter = PdfWriter.GetInstance(_pdfDoc, fs);
				_pdfWriter.PdfVersion = PdfWriter.VERSION_1_5;
				// Registering this object before any content is added lets OnGenericTag receive
				// every tagged chunk.
				_pdfWriter.PageEvent = this;
				
				_creator = creator;
				_header = true;

				// Clearing the stack and starting from a fresh state keeps a second call from
				// inheriting formatting.
				_states.Clear();
				_rtfState = new RtfState();

				_paraLast = new Paragraph();

				_rtfColors = _rtfTree.GetColorTable();
				// The font array is indexed by the RTF \f number.
				_rtfFonts = GetFontTable(_rtfTree);

				// After the walk, the last paragraph and any table still open are emitted, in that
				// order.
				RtfTreeToPdf(_rtfTree.RootNode);
				AddParagraph();
				_tableInfo.FinishTable(_pdfWriter, _pdfDoc, this._rtfState.TableProps);

				// The movie annotation is added after all content and before Close, while the
				// writer still accepts annotations.
				if (_IsEmbedded)
					AddMovieInternal(_pdfWriter, _wmFN, "myClip", "myScreen");
				else
					AddMovieExternal(_pdfWriter, _wmFN, "myClip", "myScreen");

				_pdfDoc.Close();
			}
			finally
			{
				// A conversion that fails leaves the document unclosed, so its file is closed here;
				// after Close it is closed already.
				fs.Close();
			}
			_pdfWriter.PageEvent = null;

			return 0;
		}

		void RtfTreeToPdf(RtfTreeNode nodeRoot)
		{
			foreach (RtfTreeNode node in nodeRoot.ChildNodes)
			{
				if (node == null) continue;
				// The writer raises no progress event, so the walk of the document body reports
				// state 1 and the percentage of its nodes done, at each whole percent.
				if (nodeRoot == _rtfTree.RootNode.FirstChild)
				{
					// Integer progress is counted only over the body group's children and reported
					// only when the whole percent changes. For example, with 250 children, node 3
					// gives 300/250 = 1 and is reported, while node 4 also gives 1 and is not.
					int percent = 100 * ++_nodesDone / nodeRoot.ChildNodes.Count;
					if (percent != _percentDone)
						_creator.OnProgress(1, _percentDone = percent);
				}

				switch (node.NodeType)
				{
					case RtfNodeType.Group:
						AddText(_textToAdd);
						// A group whose first child has no key is neither dispatched nor walked,
						// so its content is dropped.
						if (node.FirstChild != null && string.Empty != node.FirstChild.NodeKey && node.FirstChild.NodeKey != null)
						{
							bool bPushState = false;
							bool bHyperlink = false;
							switch (node.FirstChild.NodeKey)
							{
								case "pict":
									ParseImage(node);
									break;
								case "info":
									ParseInfo(node);
									break;
								case "object":
									ParseObject(node);
									break;
								// A field gets its own state and its hyperlink target before its
								// children are walked, so the result text carries the link tag;
								// popping the state ends the link with the group.
								case "field":
									bPushState = true;
									bHyperlink = true;
									break;
								// The groups listed from here on are dropped together with all
								// their content.
								case "nonshppict":
									break;
								case "colortbl":
									break;
								case "header":
									break;
								case "footer":
									break;
								case "headerl":
									break;
								case "headerr":
									break;
								case "headerf":
									break;
								case "footerl":
									break;
								case "footerr":
									break;
								case "footerf":
									break;
								// Any other group is walked under a pushed state, so its
								// formatting keywords last only until the group ends.
								default:
									bPushState = true;
									break;
							}

							if (bPushState && node.HasChildNodes())
							{
								PushState();
								if (bHyperlink)
									ParseHyperlink(node.FirstChild);
								RtfTreeToPdf(node);
								PopState();
							}
						}
						break;
					case RtfNodeType.Text:
						// Text before the first pard belongs to the header and is never rendered.
						if (_header)
							continue;
						_textToAdd += node.NodeKey;
						break;
					case RtfNodeType.Keyword:
						AddText(_textToAdd);
						// The first pard applies the page setup from the document properties
						// parsed so far and opens the document.
						if (node.NodeKey == "pard" && _header)
						{
							ApplyDocProps();
							_header = false;
						}

						// The order matters: the first parser that accepts a keyword consumes it,
						// and only keywords that all four reject reach ParseSpecial.
						if (_rtfState.DocProps.Parse(node))
							break;
						if (_rtfState.ParaProps.FontProps.Parse(node, this._rtfState.DocProps))
							break;
						if (_rtfState.ParaProps.Parse(node, this))
							break;
						if (_rtfState.TableProps.Parse(node, this))
							break;

						ParseSpecial(node);
						break;
					case RtfNodeType.Control:
						// A \'hh escape carries one byte, which is decoded with the current font's
						// encoding and buffered rather than flushed, so it joins the surrounding
						// text.
						if (node.NodeKey == "'")
						{
							byte[] sym = new byte[] { (byte)node.Parameter };
							Encoding ec = _rtfState.ParaProps.FontProps.GetEncoding(_rtfTree, this._rtfFonts);
							_textToAdd += ec.GetString(sym);
						}
						else
						{
							AddText(_textToAdd);
							// For other control symbols followed by a keyword, only shppict is
							// handled, with the picture taken from the node after it. The return
							// then ends the walk of this group, leaving its remaining siblings
							// unvisited.
							if (node.NextSibling != null && node.NextSibling.NodeType == RtfNodeType.Keyword)
							{
								switch (node.NextSibling.NodeKey)
								{
									case "shppict":
										ParseImage(node.NextSibling.NextSibling);
										break;
								}
								return;
							}
						}
						break;
					default:
						Console.Out.WriteLine(node.NodeKey);
						break;
				}
			}

			// Flushing before returning lets trailing text use the group's formatting before the
			// caller pops the state.
			AddText(_textToAdd);
		}

		void PushState()
		{
			// A clone is pushed so that changes made inside the group do not alter the saved copy;
			// PopState relies on RtfTreeToPdf pairing every push with a pop.
			_states.Push(_rtfState.Clone());
		}

		void PopState()
		{
			_rtfState = _states.Pop();
		}

		void ParseInfo(RtfTreeNode node)
		{
			if (node == null)
				return;
		}

		/// <summary>
		/// WMF, EMF and unrecognised formats are not added. Other pictures are scaled in percent,
		/// either from ScaleX/ScaleY or from the desired size against the natural one.
		/// </summary>
		void ParseImage(RtfTreeNode node)
		{
			if (node == null)
				return;

			ImageNode imgNode = new ImageNode(node);
			int width = imgNode.Width;
			int height = imgNode.Height;
			ImageFormat imgFormat = imgNode.ImageFormat;

			if ((imgFormat != ImageFormat.Wmf) && (imgFormat != ImageFormat.Emf) && (imgFormat != null))
			{
				byte[] data = imgNode.GetByteData();
				Image img = Image.GetInstance(new MemoryStream(data, 0, data.Length));
				// For example, Width 200 with DesiredWidth 100 and no ScaleX gives 100 × 100 / 200
				// = 50 percent; with no desired size it is 100.
				float xscale = imgNode.ScaleX != -1 ? imgNode.ScaleX :
						imgNode.DesiredWidth == -1 ? 100.0f : imgNode.DesiredWidth * 100.0f / imgNode.Width;
				float yscale = imgNode.ScaleY != -1 ? imgNode.ScaleY :
						imgNode.DesiredHeight == -1 ? 100.0f : imgNode.DesiredHeight * 100.0f / imgNode.Height;
				img.ScalePercent(xscale, yscale);

				// Inside a table the picture becomes cell content; otherwise any pending table is
				// finished first.
				if (this._rtfState.ParaProps.InTable)
				{
					this._tableInfo.Add(img);
				}
				else
				{
					// Outside a table the pending table is emitted first and the picture follows
					// the paragraph's text so far.
					this._tableInfo.FinishTable(_pdfWriter, _pdfDoc, this._rtfState.TableProps);
					this._paraLast.Add(img);
				}
			}
		}

		/// <summary>
		/// Searches siblings depth-first, entering groups, for the first text whose trimmed form
		/// starts with "HYPERLINK ". For example, HYPERLINK "target" loses its first 10 characters
		/// and its quotes to give target.
		/// </summary>
		bool FindHyperlink(RtfTreeNode node)
		{
			while (node != null)
			{
				if (node.NodeType == RtfNodeType.Group)
				{
					if (FindHyperlink(node.FirstChild))
						return true;
				}
				else if (node.NodeType == RtfNodeType.Text)
				{
					string key = node.NodeKey.Trim();
					if (key.StartsWith("HYPERLINK "))
					{
						_rtfState.HyperLink = key.Remove(0, 10).Trim(new char[] { '\"' });
						return true; 
					}
				}

				node = node.NextSibling;
			}

			return false;
		}

		/// <summary>
		/// Skips the field keyword itself and checks each sibling group for a fldinst child,
		/// stopping at the first one that yields a target.
		/// </summary>
		void ParseHyperlink(RtfTreeNode node)
		{
			if (node == null)
				return;

			node = node.NextSibling;
			while (node != null)
			{
				if (node.NodeType == RtfNodeType.Group)
				{
					RtfTreeNode instNode = node.SelectSingleChildNode("fldinst");
					if (instNode != null)
					{
						if (FindHyperlink(instNode))
							break;
					}
				}

				node = node.NextSibling;
			}
		}

		/// <summary>
		/// Converts twips to PDF units for the page size and margins, which must be set before Open
		/// so that the first page uses them. _header ensures this runs at most once per Parse.
		/// </summary>
		void ApplyDocProps()
		{
			Rectangle pageSize = new Rectangle(0, 0, PdfUtils.TwipsToPdf(_rtfState.DocProps.PaperWidth), PdfUtils.TwipsToPdf(_rtfState.DocProps.PaperHeight));
			_pdfDoc.SetPageSize(pageSize);
			_pdfDoc.SetMargins(PdfUtils.TwipsToPdf(_rtfState.DocProps.MarginLeft), PdfUtils.TwipsToPdf(_rtfState.DocProps.MarginRight),
							  PdfUtils.TwipsToPdf(_rtfState.DocProps.MarginTop), PdfUtils.TwipsToPdf(_rtfState.DocProps.MarginBottom));
			_pdfDoc.Open();

			// When the option is on, a white play button with type 0 and duration 0 becomes the
			// first paragraph.
			if (Options.m_intOpts[OptionsValue.PdfAddPlayPauseButtons] != 0)
			{
				_buttonNumber++;

				// Ecrit le bouton
				Image imgButton = PdfUtils.GetImage(global::NorvaLia.Properties.Resources.PlayButton, Color.White);
				imgButton.ScaleToFit(12, 12);
				Chunk cButton = new Chunk(imgButton, 0, 0, true);

				int type = 0;
				double duration = 0f;
				cButton.SetGenericTag(_genericTypeBookmark + type.ToString() + _genericDelim + duration.ToString() + _genericDelim + NorvaLia.Properties.Resources.PdfStartRecoding);
				_paraLast.Add(cButton);
				AddParagraph();
			}

			// The start bookmark is at 0 seconds on page 0, so its script also jumps to the first
			// page.
			AddBookmarkToPdf(0, 0, global::NorvaLia.Properties.Resources.PdfStartRecoding, 0);
		}

		/// <summary>
		/// Errors while reading the class name are traced and the class is treated as empty. A
		/// matching class, compared case-insensitively, becomes a green play button and a bookmark;
		/// any other object becomes a boxed "Lost Object" placeholder.
		/// </summary>
		private void ParseObject(RtfTreeNode node)
		{
			if (node == null)
				return;

			ObjectNode objNode = new ObjectNode(node);
			string strObjClass = string.Empty;
			try
			{
				strObjClass = objNode.ObjectClass;
			}
			catch (System.Exception e)
			{
				Trace.TraceError(e.Message);
			}

			// Parsing du CALRAFENPlayCtrlCtrl object
			if (string.Compare(strObjClass, @"CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1", true) == 0)
			{
				RtfObjData objData = new RtfObjData(objNode.GetByteData());
				string name = objData.Name;
				_buttonNumber++;

				int type;
				// The returned seconds and the type are stored in the button tag; CreateJavaScript
				// picks its script by the sign of the type.
				double dbDuration = _creator.OnButtonTime(name, objData.FileTime, out type);
				// FileTime is read as a Windows file time in UTC and shown in the tooltip in the
				// culture held in ciUser.
				DateTime dt = DateTime.FromFileTimeUtc((long)objData.FileTime);
				string strTooltip = string.Format(global::NorvaLia.Properties.Resources.PDFBookmarkTooltip, name, dt.ToString(ciUser));

				// Ecrit le bouton
				Image img = PdfUtils.GetImage(global::NorvaLia.Properties.Resources.PlayButton, Color.Green);
				img.ScaleToFit(12, 12);
				Chunk cButton = new Chunk(img, 0, 0, true);
				cButton.SetGenericTag(_genericTypeBookmark + type.ToString() + _genericDelim + dbDuration.ToString() + _genericDelim + strTooltip);
				if (this._rtfState.ParaProps.InTable)
					this._tableInfo.Add(cButton);
				else
					this._paraLast.Add(cButton);

				// CurrentPageNumber counts from 1, and the JavaScript pageNum property counts from
				// 0.
				AddBookmarkToPdf(dbDuration, type, name, _pdfWriter.CurrentPageNumber - 1);
				return;
			}

			// The placeholder is 100 by 32 points unless objw or objh gives its size in twips.
			int width = 100;
			int height = 32;
			RtfTreeNode objw = objNode.SelectSingleChildNode("objw"); 
			RtfTreeNode objh = objNode.SelectSingleChildNode("objh");
			if (objw != null)
				width = (int)PdfUtils.TwipsToPdf(objw.Parameter);
			if (objh != null)
				height = (int)PdfUtils.TwipsToPdf(objh.Parameter);

			// Parsing d'objets generiques inconnus
			Bitmap bmp = new Bitmap(width * 3, height * 3);
			Graphics g = Graphics.FromImage(bmp);
			g.Clear(Color.White);
			g.TextRenderingHint = TextRenderingHint.AntiAlias;

			StringFormat format = new StringFormat(StringFormatFlags.NoClip);
			format.LineAlignment = StringAlignment.Center;
			format.Alignment = StringAlignment.Center;

			// Sizes are tried from largest to smallest; the first whose wrapped text fits the
			// enlarged box in both directions is used. If none fits, the last size, 6, remains.
			int[] sizes = new int[] { 64, 32, 24, 20, 16, 14, 12, 10, 8, 6 };
			int fontSize = 64;
			foreach (int size in sizes)
			{
				fontSize = size;

				System.Drawing.Font font = new System.Drawing.Font("Arial", size);
				SizeF textSize = g.MeasureString("Lost Object", font, width * 3, format);
				font.Dispose();
				if ((textSize.Width < width * 3) && (textSize.Height < height * 3))
				{
					break;
				}
			}
			System.Drawing.Font fnt = new System.Drawing.Font("Arial", fontSize);
			g.DrawString("Lost Object", fnt, Brushes.Black, new RectangleF(0, 0, width * 3, height * 3), format);

			Image lostObjectImage = PdfUtils.GetImage(bmp, Color.White);
			// The picture is in lostObjectImage now, so the drawing objects are released.
			fnt.Dispose();
			format.Dispose();
			g.Dispose();
			bmp.Dispose();
			lostObjectImage.BorderWidth = 1;
			// BOX sets all four sides: top, bottom, left and right.
			lostObjectImage.Border = Rectangle.BOX;
			lostObjectImage.ScaleToFit(width, height);
			Chunk cImage = new Chunk(lostObjectImage, 0, 0, true);
			if (_rtfState.ParaProps.InTable)
				_tableInfo.Add(cImage);
			else
				_paraLast.Add(cImage);
		}

		/// <summary>
		/// Each bookmark is an outline entry whose action runs the script from CreateJavaScript;
		/// constructing the entry attaches it to _rootOutline.
		/// </summary>
		void AddBookmarkToPdf(double seconds, int type, string name, int page)
		{
			if (_rootOutline == null)
			{
				_rootOutline = _pdfWriter.DirectContent.RootOutline;
				_pdfWriter.ViewerPreferences = PdfWriter.PageModeUseOutlines;
			}

			PdfAction actionPlay = PdfAction.JavaScript(this.CreateJavaScript(seconds, 400, _bHasVideo ? 300 : 1, type, page), _pdfWriter);
			PdfOutline outLine = new PdfOutline(_rootOutline, actionPlay, name);
		}

		void AddImage(System.IO.Stream stream)
		{
			Image picture = Image.GetInstance(stream);

			if (this._rtfState.ParaProps.InTable)
			{
				this._tableInfo.Add(picture);
			}
			else
			{
				this._tableInfo.FinishTable(_pdfWriter, _pdfDoc, this._rtfState.TableProps);
				this._paraLast.Add(picture);
			}
		}

		/// <summary>
		/// Builds the font from the current state. In a table the text becomes a Chunk; otherwise
		/// any pending table is emitted and the text becomes a Phrase. With a hyperlink set, every
		/// chunk is tagged 'L' + target.
		/// </summary>
		void AddText(string text)
		{
			// Empty text returns at once, without building a font or finishing a table.
			if (text.Length == 0)
				return;

			Font font = _rtfState.ParaProps.FontProps.PdfFont(_rtfColors, _rtfFonts);
			if (this._rtfState.ParaProps.InTable)
			{
				Chunk chunk = new Chunk(text, font);
				if (!string.IsNullOrEmpty(_rtfState.HyperLink))
				{
					chunk.SetGenericTag(_genericTypeLink.ToString() + _rtfState.HyperLink);
				}
				this._tableInfo.Add(chunk);
			}
			else
			{
				_tableInfo.FinishTable(_pdfWriter, _pdfDoc, this._rtfState.TableProps);
				Phrase phrase = new Phrase(text, font);
				if (!string.IsNullOrEmpty(_rtfState.HyperLink))
				{
					foreach (Chunk chunk in phrase.Chunks)
					{
						chunk.SetGenericTag(_genericTypeLink.ToString() + _rtfState.HyperLink);
					}
				}
				this._paraLast.Add(phrase);
			}

			// Every call empties the buffer, so callers flush _textToAdd before passing other
			// text.
			this._textToAdd = string.Empty;
		}

		/// <summary>
		/// In a table only the cell text gets a paragraph break; outside one the paragraph
		/// properties are applied and the paragraph goes to the document.
		/// </summary>
		void AddParagraph()
		{
			if (this._rtfState.ParaProps.InTable)
			{
				this._tableInfo.NewParagraph();
			}
			else
			{
				this._rtfState.ParaProps.Apply(this._paraLast);
				this._pdfDoc.Add(_paraLast);
			}

			_paraLast = new Paragraph();
		}

		/// <summary>
		/// Type 0 fills the Script resource with width, height, seconds and 50; a negative or
		/// positive type selects a fixed script instead. A page of 0 or more prepends a jump: page
		/// 2 gives "this.pageNum=2;\n" followed by the script. Buttons pass -1, so they add no
		/// jump.
		/// </summary>
		string CreateJavaScript(double secs, int width, int height, int type, int page)
		{
			// create movie
			string script;
			if (type == 0)
				script = string.Format(global::NorvaLia.Properties.Resources.Script, width, height, secs, 50);
			else if (type < 0)
			{
				script = NorvaLia.Properties.Resources.ScriptWrongDurationBefore_BIS;
			}
			else
			{
				script = NorvaLia.Properties.Resources.ScriptWrongDurationAfter_BIS;
			}

			if (page >= 0)
				script = "this.pageNum=" + page + ";\n" + script;

			return script;
		}

		/// <summary>
		/// Embeds the media file as movie.wma or movie.wmv, depending on IsAudio, under a screen
		/// annotation at the origin that is 400 points wide and flagged printable and hidden.
		/// </summary>
		private void AddMovieInternal(PdfWriter pdfWriter, string fileName, string nameMovie, string nameAnnotation)
		{
			// Specify the path and name for the file to be embedded in the PDF document
			PdfFileSpecification fs = PdfFileSpecification.FileEmbedded(pdfWriter, fileName, _creator.IsAudio ? "movie.wma" : "movie.wmv", null);

			// Set the file to be played and what MIME type it contains
			// NOTE: The file extension (.wmv) must be specified for the MS-Video codec to launch
			string embeddedFileName = _creator.IsAudio ? "{E2BB481F-AF3D-4c6e-90E0-B099972D7C1D}audio/x-ms-wma" : "{E2BB481F-AF3D-4c6e-90E0-B099972D7C1D}video/x-ms-wmv";

			// Create the annotation that the actual video stream
			// will play on top of in the document.
			PdfAnnotation screen = PdfAnnotation.CreateScreen(pdfWriter,
									  new Rectangle(0, 0, 400, _bHasVideo ? 300 : 1),
									  nameMovie,
									  fs,
									  embeddedFileName, false);

			screen.Title = nameAnnotation;
			screen.Flags = PdfAnnotation.FLAGS_PRINT + PdfAnnotation.FLAGS_HIDDEN;

			// Add the video annotation to the PDF document.
			pdfWriter.AddAnnotation(screen);
		}

		/// <summary>
		/// Refers to the media file by path instead of copying it, so playback needs that file to
		/// be reachable from the PDF.
		/// </summary>
		private void AddMovieExternal(PdfWriter pdfWriter, string fileName, string nameMovie, string nameAnnotation)
		{
			// Specify the path and name of the external file to be played
			PdfFileSpecification fs = PdfFileSpecification.Url(pdfWriter, fileName);

			// Set the file to be played and what MIME type it contains
			// NOTE: The file extension (.wmv) must be specified for the MS-Video codec to launch
			string embeddedFileName = _creator.IsAudio ? "{E2BB481F-AF3D-4c6e-90E0-B099972D7C1D}audio/x-ms-wma" : "{E2BB481F-AF3D-4c6e-90E0-B099972D7C1D}video/x-ms-wmv";

			// Create the annotation that the actual video stream
			// will play on top of in the document.
			PdfAnnotation screen = PdfAnnotation.CreateScreen(pdfWriter,
									  new Rectangle(0, 0, 400, _bHasVideo ? 300 : 1),
									  nameMovie,
									  fs,
									  embeddedFileName, false);

			screen.Title = nameAnnotation;
			screen.Flags = PdfAnnotation.FLAGS_PRINT + PdfAnnotation.FLAGS_HIDDEN;

			// Add the video annotation to the PDF document.
			pdfWriter.AddAnnotation(screen);
		}

		/// <summary>
		/// Returns true for the four keywords it renders. A page break first ends the current
		/// paragraph, so that it lands on the old page.
		/// </summary>
		public bool ParseSpecial(RtfTreeNode node)
		{
			switch (node.NodeKey)
			{
				case "endash":
					this.AddText("–");
					break;
				case "emdash":
					this.AddText("—");
					break;
				case "tab":
					this.AddText("\t");
					break;
				case "page":
					this.OnNewParagraph();
					this._pdfDoc.NewPage();
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns -1 when the file is missing, a negative COM result when the reader fails, and 0
		/// on success. The Duration attribute is read in two calls: the first gets its type and
		/// size, the second fills a buffer.
		/// </summary>
		public int GetMediaDuration()
		{
			_mediaDuration = new TimeSpan(-1);

			if (!File.Exists(_wmFN))
			{
				return -1;
			}

			WMUtils.IWMSyncReader pReader = null;
			int hr = WMUtils.WMCreateSyncReader(IntPtr.Zero, WMUtils.Rights.Playback, out pReader);
			if (hr < 0)
			{
				return hr;
			}

			hr = pReader.Open(_wmFN);
			if (hr < 0)
			{
				Marshal.ReleaseComObject(pReader);
				return hr;
			}

			WMUtils.IWMHeaderInfo pHeaderInfo = (WMUtils.IWMHeaderInfo)pReader;

			short wStreamNum = 0;
			short cbLength = 0;
			object value = null;
			WMUtils.AttrDataType dataType;

			// Passing a null buffer makes this call report only the data type and the length.
			pHeaderInfo.GetAttributeByName(ref wStreamNum, @"Duration", out dataType, IntPtr.Zero, ref cbLength);

			// Allocate a byte array to hold the attribute data.
			switch (dataType)
			{
				case WMUtils.AttrDataType.BINARY:
				case WMUtils.AttrDataType.STRING:
					value = new byte[cbLength];
					break;
				case WMUtils.AttrDataType.GUID:
					value = Guid.NewGuid();
					break;
				case WMUtils.AttrDataType.QWORD:
					value = (ulong)0;
					break;
				case WMUtils.AttrDataType.BOOL:
				case WMUtils.AttrDataType.DWORD:
					value = (uint)0;
					break;
				case WMUtils.AttrDataType.WORD:
					value = (ushort)0;
					break;
				default:
					throw new InvalidOperationException(string.Format("Not supported data type: {0}", dataType.ToString()));
			}

			// The value is pinned so that the native call writes into the managed object at a
			// fixed address.
			GCHandle valueGCHandle = GCHandle.Alloc(value, GCHandleType.Pinned);
			try
			{
				IntPtr valuePointer = valueGCHandle.AddrOfPinnedObject();
				pHeaderInfo.GetAttributeByName(ref wStreamNum, @"Duration", out dataType, valuePointer, ref cbLength);

				switch (dataType)
				{
					case WMUtils.AttrDataType.BOOL:
						value = (uint)value != 0;
						break;
					case WMUtils.AttrDataType.STRING:
						value = Marshal.PtrToStringUni(valuePointer);
						break;
				}
			}
			finally
			{
				valueGCHandle.Free();
				// The value is read, so the reader closes its file and is released.
				pReader.Close();
				Marshal.ReleaseComObject(pReader);
			}

			// The number is taken as TimeSpan ticks of 100 nanoseconds.
			_mediaDuration = new TimeSpan(Convert.ToInt64(value));

			return 0;
		}

		/// <summary>
		/// Uses the first group in the document whose first child is fonttbl; with none, the empty
		/// placeholder node gives an empty table. Child 0 is the fonttbl keyword, so fonts start at
		/// index 1.
		/// </summary>
		public RtfFontDef[] GetFontTable(RtfTree tree)
		{
			List<RtfFontDef> fontList = new List<RtfFontDef>();

			RtfTreeNode docNode = tree.RootNode.FirstChild;
			bool isFound = false;
			int i = 0;
			RtfTreeNode fonttblNode = new RtfTreeNode();
			while ((!isFound) && (i < docNode.ChildNodes.Count))
			{
				if ((docNode.ChildNodes[i].NodeType == RtfNodeType.Group) && (docNode.ChildNodes[i].FirstChild.NodeKey == "fonttbl"))
				{
					isFound = true;
					fonttblNode = docNode.ChildNodes[i];
				}
				++i;
			}

			for (int j = 1; j < fonttblNode.ChildNodes.Count; j++)
			{
				RtfTreeNode fontNode = fonttblNode.ChildNodes[j];
				RtfFontDef font = new RtfFontDef();

				bool bFindText = false;
				int fontIndex = 0;
				foreach (RtfTreeNode node in fontNode.ChildNodes)
				{
					// Only the first text node of a font group is its name, with the trailing
					// semicolon removed.
					if (node.NodeType == RtfNodeType.Text && !bFindText)
					{
						font.Name = node.NodeKey.TrimEnd(';');
						bFindText = true;
					}

					if (node.NodeType == RtfNodeType.Keyword)
					{
						if (node.NodeKey == "f")
						{
							fontIndex = node.Parameter;
						}
						else if (node.NodeKey == "fcharset")
						{
							font.CharSet = node.Parameter;
						}
					}
				}

				// Blank entries pad the list up to the \f index. For example, \f0 and \f3 give
				// four entries, with 1 and 2 blank. A repeated index keeps the later font.
				while (fontList.Count <= fontIndex)
				{
					fontList.Add(new RtfFontDef());
				}
				fontList[fontIndex] = font;
			}

			RtfFontDef[] fonts = new RtfFontDef[fontList.Count];
			for (int index = 0; index < fontList.Count; ++index)
			{
				fonts[index] = fontList[index];
				// Every entry, blanks included, gets its encoding set up from the document
				// encoding.
				fonts[index].InitEncoding(tree.GetEncoding());
			}

			return fonts;
		}

		static void DoNothing()
		{
		}

		/// <summary>
		/// The values stored here are the code pages that LangToCodepage returns for each lang key.
		/// </summary>
		static void InitLocale()
		{
			_localeHash[1078] = 1252;
			_localeHash[1052] = 1250;
			_localeHash[5121] = 1256;
			_localeHash[15361] = 1256;
			_localeHash[3073] = 1256;
			_localeHash[2049] = 1256;
			_localeHash[11265] = 1256;
			_localeHash[13313] = 1256;
			_localeHash[12289] = 1256;
			_localeHash[4097] = 1256;
			_localeHash[6145] = 1256;
			_localeHash[8193] = 1256;
			_localeHash[16385] = 1256;
			_localeHash[1025] = 1256;
			_localeHash[10241] = 1256;
			_localeHash[7169] = 1256;
			_localeHash[14337] = 1256;
			_localeHash[9217] = 1256;
			_localeHash[2092] = 1251;
			_localeHash[1068] = 1254;
			_localeHash[1069] = 1252;
			_localeHash[1059] = 1251;
			_localeHash[1026] = 1251;
			_localeHash[1027] = 1252;
			_localeHash[3076] = 950;
			_localeHash[5124] = 950;
			_localeHash[2052] = 936;
			_localeHash[4100] = 936;
			_localeHash[1028] = 950;
			_localeHash[2087] = 1257;
			_localeHash[1050] = 1250;
			_localeHash[1029] = 1250;
			_localeHash[1030] = 1252;
			_localeHash[2067] = 1252;
			_localeHash[1043] = 1252;
			_localeHash[3081] = 1252;
			_localeHash[10249] = 1252;
			_localeHash[4105] = 1252;
			_localeHash[9225] = 1252;
			_localeHash[6153] = 1252;
			_localeHash[8201] = 1252;
			_localeHash[5129] = 1252;
			_localeHash[13321] = 1252;
			_localeHash[7177] = 1252;
			_localeHash[11273] = 1252;
			_localeHash[2057] = 1252;
			_localeHash[1033] = 1252;
			_localeHash[12297] = 1252;
			_localeHash[1061] = 1257;
			_localeHash[1080] = 1252;
			_localeHash[1065] = 1256;
			_localeHash[1035] = 1252;
			_localeHash[2060] = 1252;
			_localeHash[3084] = 1252;
			_localeHash[1036] = 1252;
			_localeHash[5132] = 1252;
			_localeHash[6156] = 1252;
			_localeHash[4108] = 1252;
			_localeHash[1071] = 1251;
			_localeHash[1110] = 1252;
			_localeHash[3079] = 1252;
			_localeHash[1031] = 1252;
			_localeHash[5127] = 1252;
			_localeHash[4103] = 1252;
			_localeHash[2055] = 1252;
			_localeHash[1032] = 1253;
			_localeHash[1037] = 1255;
			_localeHash[1038] = 1250;
			_localeHash[1039] = 1252;
			_localeHash[1057] = 1252;
			_localeHash[1040] = 1252;
			_localeHash[2064] = 1252;
			_localeHash[1041] = 932;
			_localeHash[1087] = 1251;
			_localeHash[1042] = 949;
			_localeHash[1088] = 1251;
			_localeHash[1062] = 1257;
			_localeHash[1063] = 1257;
			_localeHash[2110] = 1252;
			_localeHash[1086] = 1252;
			_localeHash[1104] = 1251;
			_localeHash[1044] = 1252;
			_localeHash[2068] = 1252;
			_localeHash[1045] = 1250;
			_localeHash[1046] = 1252;
			_localeHash[2070] = 1252;
			_localeHash[1048] = 1250;
			_localeHash[1049] = 1251;
			_localeHash[3098] = 1251;
			_localeHash[2074] = 1250;
			_localeHash[1051] = 1250;
			_localeHash[1060] = 1250;
			_localeHash[11274] = 1252;
			_localeHash[16394] = 1252;
			_localeHash[13322] = 1252;
			_localeHash[9226] = 1252;
			_localeHash[5130] = 1252;
			_localeHash[7178] = 1252;
			_localeHash[12298] = 1252;
			_localeHash[17418] = 1252;
			_localeHash[4106] = 1252;
			_localeHash[18442] = 1252;
			_localeHash[2058] = 1252;
			_localeHash[19466] = 1252;
			_localeHash[6154] = 1252;
			_localeHash[15370] = 1252;
			_localeHash[10250] = 1252;
			_localeHash[20490] = 1252;
			_localeHash[1034] = 1252;
			_localeHash[3082] = 1252;
			_localeHash[14346] = 1252;
			_localeHash[8202] = 1252;
			_localeHash[1089] = 1252;
			_localeHash[2077] = 1252;
			_localeHash[1053] = 1252;
			_localeHash[1092] = 1251;
			_localeHash[1054] = 874;
			_localeHash[1055] = 1254;
			_localeHash[1058] = 1251;
			_localeHash[1056] = 1256;
			_localeHash[2080] = 1256;
			_localeHash[2115] = 1251;
			_localeHash[1091] = 1254;
			_localeHash[1066] = 1258;

			// ciUser is replaced with the CurrentCulture of a new thread that is never started.
			Thread t = new Thread(new ThreadStart(DoNothing));
			ciUser = t.CurrentCulture;
			t.Interrupt();
		}

		/// <summary>
		/// Any lang absent from the table maps to 1252.
		/// </summary>
		internal static int LangToCodepage(int lang)
		{
			if (_localeHash.ContainsKey(lang))
				return _localeHash[lang];
			else
				return 1252;
		}

		#region IRtf2PdfSteps Members

		/// <summary>
		/// An empty paragraph gets a space, so it is emitted with content rather than empty.
		/// </summary>
		public void OnNewParagraph()
		{
			if (this._paraLast.IsEmpty())
				this._paraLast.Add(new Chunk(" "));
			this.AddParagraph();
		}

		public void OnNewLine()
		{
			this._paraLast.Add(new Chunk("\n"));
		}

		/// <summary>
		/// A table may come before any pard, so the page setup and Open happen here as well. The
		/// current paragraph ends before the new table starts.
		/// </summary>
		public void OnTableStart()
		{
			if (this._header)
			{
				this.ApplyDocProps();
				this._header = false;
			}

			this.OnNewParagraph();
			this._tableInfo.NewTable();
		}

		public void OnCellEnd()
		{
			this._tableInfo.AddCell(this._rtfState.TableProps);
		}

		public void OnRowStart()
		{
		}

		public void OnRowEnd()
		{
			this._tableInfo.NextRow(this._rtfState.TableProps);
		}

		public void OnTableEnd()
		{
			this._tableInfo.FinishTable(_pdfWriter, _pdfDoc, this._rtfState.TableProps);
		}
		#endregion

		#region PdfPageEventHelper Members
		/// <summary>
		/// iText calls this for each tagged chunk as it is laid out, with the chunk's rectangle on
		/// the page. For example, "B0~\t~12.5~\t~tip" has delimiters at 2 and 9, which give type
		/// "0", duration Substring(5, 4) = "12.5" and tooltip Substring(12) = "tip".
		/// </summary>
		public override void OnGenericTag(PdfWriter writer, Document document, Rectangle rect, string text)
		{
			if (text.Length < 1)
				return;

			if (text[0] == _genericTypeBookmark)
			{
				int idDelim = text.IndexOf(_genericDelim);
				int idDelimEnd = text.IndexOf(_genericDelim, idDelim + 1);
				int type = EZ_Std.ConvStrToInt32(text.Substring(1, idDelim - 1), 10, "YEPBBDJGPLBNXEUK");
				double duration = Convert.ToDouble(text.Substring(idDelim + _genericLen, idDelimEnd - idDelim - _genericLen));
				string tooltip = text.Substring(idDelimEnd + _genericLen);

				// Create the PushButtonField
				PushbuttonField pb = new PushbuttonField(writer, rect, "button" + text);
				pb.FontSize = 0;	// Necessary for automatic font size
				pb.Layout = PushbuttonField.LAYOUT_ICON_ONLY;

				// Create the Button and set the stuff to it.
				PdfFormField button = pb.Field;
				button.UserName = tooltip;
				// A page of -1 makes the button script play without jumping to a page.
				button.Action = PdfAction.JavaScript(this.CreateJavaScript(duration, 400, _bHasVideo ? 300 : 1, type, -1), writer);

				// Add the button
				writer.AddAnnotation(button);
			}
			else if (text[0] == _genericTypeLink)
			{
                PdfAction pdfAction = new PdfAction(text.Substring(1));
                Rectangle linkRect = rect;
                // The link area extends below the chunk by half its height; a box 10 high with its
                // bottom at 700 ends at 695.
                linkRect.Bottom -= linkRect.Height / 2;
                PdfAnnotation link = PdfAnnotation.CreateLink(writer, linkRect, PdfName.Highlight, pdfAction);
                // A border width of 0 leaves the link without a visible border.
                link.BorderStyle = new PdfBorderDictionary(0, PdfBorderDictionary.STYLE_SOLID);
                writer.AddAnnotation(link);
            }
        }
        #endregion
    }


}
