// Stand-in for the SharpVectors SVG viewer (SharpVectors.Converters.SvgViewbox): it draws nothing.
using System;
using System.Windows.Controls;

namespace SharpVectors.Converters
{
    /// <summary>
    /// Viewbox meant to show an SVG file; the drawing is left blank.
    /// </summary>
    public class SvgViewbox : Viewbox
    {
        /// <summary>
        /// The SVG file to show.
        /// </summary>
        public Uri Source { get; set; }
    }
}
