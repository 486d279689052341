/*
 * Holds print margins in whole millimetres as bindable properties, with each setter raising change
 * notification, and converts them to System.Drawing margins, which are measured in hundredths of
 * an inch.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFConverter.Controls.Print
{
    public class PrintAreaMargin : ObservableObject
    {

        private int _left;

        private int _right;

        private int _top;

        private int _bottom;

        public int Left
        {
            get { return _left; }
            set
            {
                _left = value;
                OnPropertyChanged(nameof(Left));
            }
        }

        public int Right
        {
            get { return _right; }
            set
            {
                _right = value;
                OnPropertyChanged(nameof(Right));
            }
        }

        public int Top
        {
            get { return _top; }
            set
            {
                _top = value;
                OnPropertyChanged(nameof(Top));
            }
        }

        public int Bottom
        {
            get { return _bottom; }
            set
            {
                _bottom = value;
                OnPropertyChanged(nameof(Bottom));
            }
        }

        /// <summary>
        /// The Margins constructor takes left, right, top, bottom, which is the order the converted
        /// values are passed in.
        /// </summary>
        public System.Drawing.Printing.Margins ToDocumentPrintMargin()
        {
            return new System.Drawing.Printing.Margins(MM2In(Left), MM2In(Right), MM2In(Top), MM2In(Bottom));
        }

        /// <summary>
        /// Converts millimetres to hundredths of an inch, clamping negatives to zero and
        /// truncating; e.g. 10 mm gives 1000 / 25.4 = 39.37, so 39.
        /// </summary>
        public static int MM2In(int value)
        {
            if (value < 0)
            {
                value = 0;
            }
            return (int)((value * 100) / 25.4);
        }

        /// <summary>
        /// Inverse conversion, also clamped and truncated: 39 hundredths gives 9.906 mm, so 9,
        /// showing that a round trip can lose a millimetre.
        /// </summary>
        public static int In2MM(int value)
        {
            if (value < 0)
            {
                value = 0;
            }
            return (int)(value * 25.4 / 100);
        }
    }
}
