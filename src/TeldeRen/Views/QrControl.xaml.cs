/*
 * Builds QR, DataMatrix or Aztec codes from typed text. UpdatePreview renders a live bitmap
 * preview on each text or code type change. Insert_OnClick encodes the same text into a 0/1 matrix
 * through BitArray2DRenderer and hands it to the QrViewModel for insertion. The code type and
 * invert setting come from the QrViewModel in DataContext, and the renderer reads the invert flag
 * from the static field inv, which Insert_OnClick sets just before encoding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TeldeRen.ViewModel;
using System.Text;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using ZXing.Datamatrix;
using ZXing.Datamatrix.Encoder;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using ZXing.Presentation;

namespace TeldeRen.Views
{
    /// <summary>
    /// Interaction logic for QRControl.xaml
    /// </summary>
    public partial class QrControl : UserControl
    {
        bool _updatetext = false;
        /// <summary>
        /// Static so the nested renderer can read it; it is set from the view model's Invert on
        /// each insert, so it holds the value of the most recent insert.
        /// </summary>
        private static bool inv;
        public QrControl()
        {
            InitializeComponent();
        }
        private void Insert_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(qrinput.Text))
            {
                imageBarcodeEncoder.Visibility = Visibility.Collapsed;
                return;
            }

            string text = qrinput.Text;
            // QR is the default; the CodeType strings "DataMatrix" and "Aztec" switch the format,
            // and any other value keeps QR.
            var format = BarcodeFormat.QR_CODE;
            var qrvm = DataContext as QrViewModel;
            inv = qrvm.Invert;
            if (qrvm.CodeType == "DataMatrix")
            {
                format = BarcodeFormat.DATA_MATRIX;
            }
            if (qrvm.CodeType == "Aztec")
            {
                format = BarcodeFormat.AZTEC;
            }

            // Insertion encodes at 130 by 130 with margin 1, unlike the 140 by 140, margin-0
            // preview.
            var qrWriter = new BarcodeWriter<int[,]>
            {
                Format = format,
                Options = new DatamatrixEncodingOptions
                {
                    Margin = 1,
                    Height = 130,
                    Width = 130,
                    SymbolShape = SymbolShapeHint.FORCE_SQUARE,
                },
                Renderer = new BitArray2DRenderer(),
            };
            if (format == BarcodeFormat.QR_CODE)
            {
                // Only QR gets the UTF-8 character set hint, which lets it encode non-ASCII text.
                qrWriter.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            }

            qrvm.Text = text;
            qrvm.bitarray2D = qrWriter.Write(text);
            if (qrvm == null)
            {
                return;
            }

            qrvm.Insert();
        }

        private void Qrinput_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdatePreview();
        }

        private void UpdatePreview()
        {
            string text = qrinput.Text;
            var format = BarcodeFormat.QR_CODE;
            var qrvm = DataContext as QrViewModel;
            // A UTF-8 byte count that differs from the character count means the text has
            // non-ASCII characters; for example, "é" is 2 bytes for 1 character. Such text is
            // refused for every code type except QR.
            if (Encoding.UTF8.GetByteCount(qrinput.Text) != qrinput.Text.Length && qrvm.CodeType != "QR")
            {
                InsertBut.IsEnabled = false;
                imageBarcodeEncoder.Visibility = Visibility.Hidden;
                ErrorLabel.Visibility = Visibility.Visible;
                return;
            }

            imageBarcodeEncoder.Visibility = Visibility.Visible;
            ErrorLabel.Visibility = Visibility.Collapsed;
            InsertBut.IsEnabled = true;
            // Empty text gets no preview but leaves Insert enabled; Insert_OnClick then only
            // collapses the image.
            if (string.IsNullOrEmpty(qrinput.Text))
            {
                imageBarcodeEncoder.Visibility = Visibility.Collapsed;
                return;
            }

            if (qrvm.CodeType == "DataMatrix")
            {
                format = BarcodeFormat.DATA_MATRIX;
            }
            if (qrvm.CodeType == "Aztec")
            {
                format = BarcodeFormat.AZTEC;
            }

            var qrWriter = new ZXing.Presentation.BarcodeWriter
            {
                Format = format,

                Options = new DatamatrixEncodingOptions
                {
                    Margin = 0,
                    Height = 140,
                    Width = 140,
                    SymbolShape = SymbolShapeHint.FORCE_SQUARE,
                }
            };
            if (format == BarcodeFormat.QR_CODE)
            {
                qrWriter.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            }
            WriteableBitmap wbitmap;
            try
            {
                wbitmap = qrWriter.Write(text);
            }
            catch (System.Exception ex) when (ex is WriterException || ex is System.ArgumentException)
            {
                // The text is too long for the chosen code type.
                InsertBut.IsEnabled = false;
                imageBarcodeEncoder.Visibility = Visibility.Collapsed;
                return;
            }
            imageBarcodeEncoder.Source = wbitmap;
            imageBarcodeEncoder.Visibility = Visibility.Visible;
        }

        public class BitArray2DRenderer : IBarcodeRenderer<int[,]>
        {
            public int[,] Render(BitMatrix matrix, BarcodeFormat format, string content)
            {
                return Render(matrix, format, content, null);
            }

            public int[,] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
            {

                // Counts blank rows from the top, up to 15, until a row with a set module is
                // found. That count is taken as the quiet-zone width and cropped from all four
                // sides.
                int height = matrix.Height;
                int width = matrix.Width;
                int margin = 0;
                bool scroll = true;
                while (scroll && margin < 15)
                {
                    for (int x = 0; x < width; x++)
                        if (matrix[x, margin])
                        {
                            scroll = false;
                        }

                    if (scroll) margin++;
                }

                // With inversion the quiet zone is kept, so the whole matrix is copied.
                if (inv == true)
                {
                    margin = 0;
                }
                // For example, a 27 by 27 matrix with 1 blank top row gives margin 1 and a 25 by
                // 25 array.
                var ary = new int[matrix.Width - margin * 2, matrix.Height - margin * 2];
                for (int j = margin; j < matrix.Height - margin; j++)
                {
                    for (int i = margin; i < matrix.Width - margin; i++)
                    {
                        // The array index is [x, y]. Rows are read bottom-up, so the output is
                        // flipped vertically, with 1 for a set module and 0 otherwise.
                        ary[i - margin, j - margin] = matrix[i, (matrix.Height - 1 - j)] == true ? 1 : 0;
                    }
                }
                return ary;
            }
        }



        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdatePreview();
        }
    }
}
