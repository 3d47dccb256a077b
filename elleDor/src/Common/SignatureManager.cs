/*
 * Stores and reloads handwritten signatures, each keyed by an entity name and ID, in a Signatures
 * folder whose location comes from the platform IFileService. SaveSignature keeps a signature as a
 * PNG, and SaveSignatureData keeps it as an XML file of SVG path strings plus bounding values.
 * Every XML reader builds the same file name, Signature_{EntityName}_{EntityDataID}.xml. The
 * polyline overload parses each stored path back into a SkiaSharp path, and GetSignatureImage
 * redraws those paths into a PNG data URI.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using elleDor.Classes.Tools;
using elleDor.UX.Tools;
using Infrastructure;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace elleDor.Common
{
	public static class SignatureManager
	{
		/// <summary>
		/// Folder name passed to IFileService; the polyline loader repeats the same name as a
		/// literal.
		/// </summary>
		static string SIGNATURES_DIRECTORY_NAME = "Signatures";

		/// <summary>
		/// Encodes the bitmap as PNG at quality 100 into Signature_{EntityName}_{EntityDataID}.png,
		/// so a second save for the same pair replaces the earlier file.
		/// </summary>
		public static void SaveSignature(string EntityName, int EntityDataID,SKBitmap sKBitMap)
		{
			System.IO.FileInfo result = new System.IO.FileInfo(Path.Combine(DependencyService.Get<IFileService>().GetPhotosFilePath(SIGNATURES_DIRECTORY_NAME, true), string.Format("Signature_{0}_{1}.png", EntityName, EntityDataID)));
			// Creates the folder when it is missing, so that result.Create below has a directory
			// to write into.
			result.Directory.Create();
			using (SKImage image = SKImage.FromBitmap(sKBitMap))
			using (SKData data = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
			{
				using (var stream = result.Create())
				{
					// save the data to a stream
					data.SaveTo(stream);
				}
			}

		}
		/// <summary>
		/// Writes a root SVGSigData holding EntityName, EntityDataID, MinX, MaxX, MinY and MaxY,
		/// then one SVGPath element per string in sigData, in list order; two strokes give two
		/// SVGPath elements. An empty list still writes the bounds, but HasSignatureData then
		/// reports no signature.
		/// </summary>
		public static void SaveSignatureData(string EntityName, int EntityDataID, List<string> sigData, float minX, float minY, float maxX, float maxY)
		{
			XmlDocument result = new XmlDocument();
			result.LoadXml("<SVGSigData></SVGSigData>");
			XmlElement USNode = result.CreateElement("EntityName");
			USNode.InnerText = EntityName;
			result.DocumentElement.AppendChild(USNode);
			USNode = result.CreateElement("EntityDataID");
			USNode.InnerText = DataTypeFunctions.CStr(EntityDataID);
			result.DocumentElement.AppendChild(USNode);
			USNode = result.CreateElement("MinX");
			// Bounds are written with float.ToString in the current culture and read back through
			// DataTypeFunctions.CFloat.
			USNode.InnerText = minX.ToString();
			result.DocumentElement.AppendChild(USNode);
			USNode = result.CreateElement("MaxX");
			USNode.InnerText = maxX.ToString();
			result.DocumentElement.AppendChild(USNode);
			USNode = result.CreateElement("MinY");
			USNode.InnerText = minY.ToString();
			result.DocumentElement.AppendChild(USNode);
			USNode = result.CreateElement("MaxY");
			USNode.InnerText = maxY.ToString();
			result.DocumentElement.AppendChild(USNode);
			foreach (string path in sigData)
			{
				USNode = result.CreateElement("SVGPath");
				USNode.InnerText = path;
				result.DocumentElement.AppendChild(USNode);
			}
			// Any exception while saving is caught and dropped, so the method returns normally
			// whether or not the XML file was written.
			try
			{
				result.Save(Path.Combine(DependencyService.Get<IFileService>().GetPhotosFilePath(SIGNATURES_DIRECTORY_NAME, true), string.Format("Signature_{0}_{1}.xml", EntityName, EntityDataID)).ToString());
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Lists files whose full path contains Signature_ and ends in .png, compared
		/// case-sensitively. A missing folder yields an empty list rather than an error.
		/// </summary>
		public static List<SignatureFile> GetSignatures()
		{
			string result;
			result = Xamarin.Forms.DependencyService.Get<IFileService>().GetPhotosFilePath(SIGNATURES_DIRECTORY_NAME, true);
			List<SignatureFile> entries = new List<SignatureFile>();
			if (Directory.Exists(result))
			{
				var entriesquery = from @file in Directory.GetFiles(result)
								   where @file.Contains("Signature_") && @file.EndsWith(".png", StringComparison.InvariantCulture)
								   select new SignatureFile(@file);
				entries.AddRange(entriesquery);
			}
			return entries;
		}

		/// <summary>
		/// True only when the XML file exists and holds at least one SVGPath element; a missing
		/// file, or one with bounds only, gives false.
		/// </summary>
		public static bool HasSignatureData(string EntityName, int EntityDataID)
		{
			bool emptySignature = true;
			GetSignatureData(EntityName, EntityDataID, true,out emptySignature);
			return !emptySignature;
		}

		/// <summary>
		/// Overload that discards the emptiness flag.
		/// </summary>
		public static string GetSignatureData(string EntityName, int EntityDataID,bool xml)
		{
			bool emptySignature = true;
			return GetSignatureData(EntityName, EntityDataID, xml,out emptySignature);
		}
		/// <summary>
		/// With xml true, returns the whole XML text of the file, or an empty string when the file
		/// is absent. With xml false, returns only the file path, whether or not the file exists,
		/// and emptySignature stays true.
		/// </summary>
		public static string GetSignatureData(string EntityName, int EntityDataID, bool xml,out bool emptySignature)
		{
			string result;
			result = Path.Combine(DependencyService.Get<IFileService>().GetPhotosFilePath(SIGNATURES_DIRECTORY_NAME, true), string.Format("Signature_{0}_{1}.xml", EntityName, EntityDataID)).ToString();
			emptySignature = true;
			if (xml)
			{
				if (File.Exists(result))
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, Load does not fetch any external DTD or entity the file
					// references.
					doc.XmlResolver = null;
					doc.Load(result);
					// The loop only checks whether a first SVGPath exists and stops there.
					foreach (XmlElement path in doc.GetElementsByTagName("SVGPath"))
					{
						emptySignature = false;
						break;
					}
					return doc.InnerXml.ToString();
				}
				else
				{
					return string.Empty;
				}
			}
			else
			{
				return result;
			}
		}
		/// <summary>
		/// Rebuilds the strokes from the XML file, with each SVGPath becoming a black-gray polyline
		/// of width 8 and the four bounds read from their elements. If the folder or file is
		/// missing, the list is empty and every bound is 0. If a bound element repeats, the last
		/// one wins.
		/// </summary>
		public static List<FingerPaintPolyline> GetSignatureData(string EntityName, int EntityDataID, out float minX, out float minY, out float maxX, out float maxY)
		{
			string SIGFolder;
			XmlDocument result;
			List<FingerPaintPolyline> completedLine;
			SIGFolder = DependencyService.Get<IFileService>().GetPhotosFilePath("Signatures", true);
			result = new XmlDocument();
			result.XmlResolver = null;
			completedLine = new List<FingerPaintPolyline>();
			minX = 0;
			minY = 0;
			maxX = 0;
			maxY = 0;
			if (Directory.Exists(SIGFolder))
			{
				// Passing false makes the overload return just the file path.
				string file = GetSignatureData(EntityName, EntityDataID,false);
				if (File.Exists(file))
				{
					result.Load(file);
					foreach (XmlElement minXNode in result.GetElementsByTagName("MinX"))
					{
						minX = DataTypeFunctions.CFloat(minXNode.InnerText);
					}
					foreach (XmlElement minYNode in result.GetElementsByTagName("MinY"))
					{
						minY = DataTypeFunctions.CFloat(minYNode.InnerText);
					}
					foreach (XmlElement maxXNode in result.GetElementsByTagName("MaxX"))
					{
						maxX = DataTypeFunctions.CFloat(maxXNode.InnerText);
					}
					foreach (XmlElement maxYNode in result.GetElementsByTagName("MaxY"))
					{
						maxY = DataTypeFunctions.CFloat(maxYNode.InnerText);
					}
					foreach (XmlElement pathNode in result.GetElementsByTagName("SVGPath"))
					{
						FingerPaintPolyline CompletedLine = new UX.Tools.FingerPaintPolyline { StrokeColor = ColorConstants.BlackGray, StrokeWidth = 8 };
						// Parses the stored SVG path text back into an SKPath for drawing.
						CompletedLine.Path = SKPath.ParseSvgPathData(pathNode.InnerText);
						completedLine.Add(CompletedLine);
					}
				}
			}
			return completedLine;
		}

		/// <summary>
		/// Returns the signature as a PNG data URI sized from the paths' own bounds, with the
		/// origin kept at 0,0 so strokes keep their stored coordinates.
		/// </summary>
		public static string GetSignatureImage(string EntityName, int EntityDataID)
		{
			float minX=0, minY=0, maxX=0, maxY=0;
			var lines=GetSignatureData(EntityName, EntityDataID, out minX, out minY, out maxX, out maxY);
			float bottom=0;
			float right=0;
			foreach (FingerPaintPolyline _l in lines)
			{
				SKRect rect;

				_l.Path.GetBounds(out rect);
				// Keeps the largest edge seen. The == 0 test also lets a first non-positive edge
				// replace the starting 0: bottoms of -3 then -1 end at -1 rather than 0.
				if(rect.Bottom>bottom || bottom == 0)
				{
					bottom = rect.Bottom;
				}
				if (rect.Right > right || right == 0)
				{
					right = rect.Right;
				}
			}
			// Size is the largest right and bottom edge, truncated to int, plus 8; edges at 300.6
			// and 120.2 give a 308 by 128 bitmap. With no lines the bitmap is 8 by 8.
			SKBitmap _completedBitmap = new SKBitmap((int)right                                   + 8,
																	(int)bottom + 8,
																	false);
			SKCanvas canvas                      = new SKCanvas(_completedBitmap);
			// Stroke-only paint with round caps and joins; color and width are reset from each
			// line before it is drawn.
			SKPaint paint                      = new SKPaint {
				Style                 = SKPaintStyle.Stroke,
				StrokeCap             = SKStrokeCap.Round,
				StrokeJoin            = SKStrokeJoin.Round
			};
			foreach (FingerPaintPolyline _l in lines)
			{
				paint.Color = _l.StrokeColor.ToSKColor();
				paint.StrokeWidth = _l.StrokeWidth;
				canvas.DrawPath(_l.Path, paint);
			}
			var base64 = SKImage.FromBitmap(_completedBitmap)
						 .Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
			// Prefixes the base64 PNG bytes so the string works directly as a data URI image
			// source.
			return "data:image/png;base64," + Convert.ToBase64String(base64.ToArray());
		}
	}
}
