using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace Common.Core
{
    /// <summary>
    /// The image of an SVG file compiled into the app as a Resource (its path elements only).
    /// </summary>
    public class SVGExtension
    {
        private readonly string path;

        /// <summary>
        /// Creates the extension for a relative resource path, e.g. "Resources/SVG/x.svg".
        /// </summary>
        public SVGExtension(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Draws the SVG's &lt;path d fill&gt; elements inside its viewBox (or width/height).
        /// </summary>
        public ImageSource ProvideValue()
        {
            XElement svg;
            using (Stream stream = Application.GetResourceStream(new Uri(path, UriKind.Relative)).Stream)
            {
                svg = XDocument.Load(stream).Root;
            }
            string viewBox = (string)svg.Attribute("viewBox") ?? $"0 0 {(string)svg.Attribute("width")} {(string)svg.Attribute("height")}";
            double[] box = viewBox.Replace("px", "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Rect bounds = new Rect(box[0], box[1], box[2], box[3]);

            // A transparent frame gives the image the SVG's full size, even when it has no paths.
            DrawingGroup group = new DrawingGroup { ClipGeometry = new RectangleGeometry(bounds) };
            group.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(bounds)));
            foreach (XElement element in svg.Descendants(svg.Name.Namespace + "path"))
            {
                string fill = (string)element.Attribute("fill") ?? "black";
                Brush brush = fill == "none" ? null : (Brush)new BrushConverter().ConvertFromInvariantString(fill);
                // SVG fills non-zero by default; "F1" selects that rule in WPF path markup.
                string rule = (string)element.Attribute("fill-rule") == "evenodd" ? "F0 " : "F1 ";
                group.Children.Add(new GeometryDrawing(brush, null, Geometry.Parse(rule + (string)element.Attribute("d"))));
            }
            DrawingImage image = new DrawingImage(group);
            image.Freeze();
            return image;
        }
    }
}
