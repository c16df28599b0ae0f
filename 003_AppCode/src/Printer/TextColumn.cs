using System.Drawing;
using System.Web;

namespace Printer
{
    /// <summary>
    /// A textual element placed in a vertical column. Used to describe a column on a printed line together with its relaive width.
    /// </summary>
    public class TextColumn
    {
        public string Text { get; set; }
        /// <summary>
        /// Relative width of the column with respect to the total content width of the line
        /// </summary>
        public float RelativeWidth { get; set; }
        /// <summary>
        /// Alignment within the column
        /// </summary>
        public StringAlignment Alignment { get; set; }
        /// <summary>
        /// The only constructor always overwrites this value with its fontSize argument.
        /// </summary>
        public float FontSize { get; set; } = 10;

        /// <param name="relativeWidth"> Relative width of the column with respect to the total content width of the line </param>
        /// <param name="alignment"> Alignment within the column </param>
        public TextColumn(string text, float relativeWidth = 1, StringAlignment alignment = StringAlignment.Near, float fontSize = 10)
        {
            Text = text; RelativeWidth = relativeWidth; Alignment = alignment; FontSize = fontSize;
        }
    }
}
