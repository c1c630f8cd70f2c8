/*
 * Shows a wiring picture for one terminal-block channel, picking the image and a caption from the
 * channel's position and its configuration. The constructor chooses the image and sets a caption
 * code n at the same time, then ImpostaLingua turns n into the label text. The OK button only
 * closes the window. Channels 0 and 1 are treated as inputs, 2 to 4 as outputs, and from 5 up the
 * direction attribute decides between the two.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per FormImg.xaml
    /// </summary>
    public partial class FormImg : Window
    {

        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        public globaldatatype _DatiGlobali = new globaldatatype();
        public int _index = 0;

        public FormImg(ref Brasatec_Struct BRASATEC_Struct,int index,globaldatatype DatiGlobali)
        {
            InitializeComponent();
            _BRASATEC_Struct = BRASATEC_Struct;
            _DatiGlobali = DatiGlobali;
            _index = index;
           

            // Caption code kept whenever an output picture is shown; the label reads key 100 + n,
            // so outputs show key 124.
            int n = 24;
            // Indices below 2 and from 5 up read TerminalBlockIO[_index], so the index must be
            // valid for that array; indices 2 to 4 never touch it.
            if (index < 2)
            {
                // Four input cases: supervision and polarity both nonzero give 25, supervision
                // with zero polarity 27, no supervision with nonzero polarity 26, and neither 28.
                // For example, supervised with polarity 0 shows the NC picture and caption key
                // 127.
                if ((_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.supervision != 0))
                {
                    if ((_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity != 0))
                    {
                        imgCablaggio.Source = new BitmapImage(new Uri("/Image/Cab_Supervised input.png", UriKind.Relative));
                        n = 25;
                    }
                    else
                    {
                        imgCablaggio.Source = new BitmapImage(new Uri("/Image/Supervised_NC_input.png", UriKind.Relative));
                        n = 27;
                    }
                }
                else
                {
                    if ((_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity != 0))
                    {
                        imgCablaggio.Source = new BitmapImage(new Uri("/Image/Cab_Non-supervised input.png", UriKind.Relative));
                        n = 26;
                    }
                    else
                    {
                        imgCablaggio.Source = new BitmapImage(new Uri("/Image/Non_supervised_NC_input.png", UriKind.Relative));
                        n = 28;
                    }
                }
            }
            else if ((index >= 2) && (index <= 4))
            {
                imgCablaggio.Source = new BitmapImage(new Uri("/Image/Cab_output.png", UriKind.Relative));
            }
            else if (index >= 5)
            {
                // Only a direction of exactly 1 counts as an output; any other value falls through
                // to the same four-way input choice used for indices 0 and 1.
                if (_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.direction == 1)
                {
                    imgCablaggio.Source = new BitmapImage(new Uri("/Image/Cab_output.png", UriKind.Relative));

                }
                else
                {
                    if ((_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.supervision != 0))
                    {
                        if ((_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity != 0))
                        {
                            imgCablaggio.Source = new BitmapImage(new Uri("/Image/Cab_Supervised input.png", UriKind.Relative));
                            n = 25;
                        }
                        else
                        {
                            imgCablaggio.Source = new BitmapImage(new Uri("/Image/Supervised_NC_input.png", UriKind.Relative));
                            n = 27;
                        }
                    }
                    else
                    {
                        if ((_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity != 0))
                        {
                            imgCablaggio.Source = new BitmapImage(new Uri("/Image/Cab_Non-supervised input.png", UriKind.Relative));
                            n = 26;
                        }
                        else
                        {
                            imgCablaggio.Source = new BitmapImage(new Uri("/Image/Non_supervised_NC_input.png", UriKind.Relative));
                            n = 28;
                        }
                    }
                }
            }

            ImpostaLingua(n);
        }

        /// <summary>
        /// Sets the description label from CercaStringa with 300 and key 100 + tipo, so tipo 26
        /// reads key 126.
        /// </summary>
        private void ImpostaLingua(int tipo)
        {
            lblDesc.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, ( 100 + tipo ), true);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            
            this.Close();
        }
       
    }
}
