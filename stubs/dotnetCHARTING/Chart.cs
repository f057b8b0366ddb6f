// Stand-in for dotnetCHARTING: only the members MCM_reports (008) calls. It draws a real PNG with
// System.Drawing (bars or a pie) and writes it inline as an <img>; nothing goes to disk.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace dotnetCHARTING
{
	public enum ChartType { Combo, Pie }

	public class Chart : WebControl
	{
		public SeriesCollection SeriesCollection { get; } = new SeriesCollection();
		public ChartType Type { get; set; } = ChartType.Combo;
		public string Title { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			int w = Width.IsEmpty ? 500 : (int)Width.Value, h = Height.IsEmpty ? 300 : (int)Height.Value;
			var items = new List<KeyValuePair<Element, Color>>();
			foreach (Series s in SeriesCollection)
				foreach (Element el in s.Elements)
					items.Add(new KeyValuePair<Element, Color>(el, !el.Color.IsEmpty ? el.Color : !s.DefaultElement.Color.IsEmpty ? s.DefaultElement.Color : Color.Gray));
			string png;
			using (var bmp = new Bitmap(w, h))
			using (Graphics g = Graphics.FromImage(bmp))
			using (var font = new Font(FontFamily.GenericSansSerif, 8f))
			using (var titleFont = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold))
			{
				g.Clear(Color.White);
				var center = new StringFormat { Alignment = StringAlignment.Center };
				g.DrawString(Title ?? "", titleFont, Brushes.Black, new RectangleF(5, 4, w - 10, 32), center);
				if (Type == ChartType.Pie)
					DrawPie(g, font, items, w, h);
				else
					DrawBars(g, font, center, items, w, h);
				using (var ms = new MemoryStream())
				{
					bmp.Save(ms, ImageFormat.Png);
					png = Convert.ToBase64String(ms.ToArray());
				}
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Src, "data:image/png;base64," + png);
			writer.AddAttribute(HtmlTextWriterAttribute.Width, w.ToString());
			writer.AddAttribute(HtmlTextWriterAttribute.Height, h.ToString());
			writer.AddAttribute(HtmlTextWriterAttribute.Alt, Title ?? "");
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();
		}

		static void DrawBars(Graphics g, Font font, StringFormat center, List<KeyValuePair<Element, Color>> items, int w, int h)
		{
			double max = 0;
			foreach (var it in items) max = Math.Max(max, it.Key.YValue);
			if (items.Count == 0 || max <= 0) return;
			float top = 40, bottom = h - 30, slot = (w - 20f) / items.Count;
			g.DrawLine(Pens.Black, 10, bottom, w - 10, bottom);
			for (int i = 0; i < items.Count; i++)
			{
				float barH = (float)(items[i].Key.YValue / max * (bottom - top)), x = 10 + i * slot + slot * 0.2f;
				using (var brush = new SolidBrush(items[i].Value))
					g.FillRectangle(brush, x, bottom - barH, slot * 0.6f, barH);
				g.DrawRectangle(Pens.Black, x, bottom - barH, slot * 0.6f, barH);
				g.DrawString(items[i].Key.Name + " (" + items[i].Key.YValue + ")", font, Brushes.Black, new RectangleF(10 + i * slot, bottom + 3, slot, 25), center);
			}
		}

		static void DrawPie(Graphics g, Font font, List<KeyValuePair<Element, Color>> items, int w, int h)
		{
			double total = 0;
			foreach (var it in items) total += it.Key.YValue;
			if (items.Count == 0 || total <= 0) return;
			float d = Math.Min(h - 50, w * 2 / 5), angle = -90;
			for (int i = 0; i < items.Count; i++)
			{
				float sweep = (float)(items[i].Key.YValue / total * 360);
				using (var brush = new SolidBrush(items[i].Value))
				{
					g.FillPie(brush, 10, 40, d, d, angle, sweep);
					g.FillRectangle(brush, d + 20, 40 + i * 16, 10, 10);
				}
				g.DrawPie(Pens.Black, 10, 40, d, d, angle, sweep);
				g.DrawRectangle(Pens.Black, d + 20, 40 + i * 16, 10, 10);
				g.DrawString(items[i].Key.Name + ": " + items[i].Key.YValue + " (" + Math.Round(items[i].Key.YValue / total * 100) + " %)", font, Brushes.Black, d + 34, 38 + i * 16);
				angle += sweep;
			}
		}
	}
}
