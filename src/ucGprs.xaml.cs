/*
 * WPF user control that edits the GSM volume and GPRS APN settings held in a Brasatec_Struct. The
 * constructor keeps the struct and index, fills the balance combo, then copies the stored values
 * into the controls. FormToStruct writes the control values back into the _BRASATEC_Struct field.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRILAVIO
{
	/// <summary>
	/// Interaction logic for ucGprs.xaml
	/// </summary>
	public partial class ucGprs : UserControl
	{
		public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
		public int _index = 0;

		public ucGprs(ref Brasatec_Struct BRASATEC_Struct , int index)
		{
			this.InitializeComponent();
			_BRASATEC_Struct = BRASATEC_Struct;
			_index = index;
			// The combo must be filled before StructToForm runs, or setting SelectedValue would
			// find no item to select.
			RiempiComboVolume(ref cmbVolumeBalance);
			StructToForm();
		}

		public void RiempiComboVolume(ref ComboBox cb)
		{
			System.Data.DataSet ds = new System.Data.DataSet();
			ds.Tables.Add();
			// Indice is typed as byte so that it matches the byte VolumeBalance. For example, a
			// stored balance of 2 selects "_High".
			System.Data.DataColumn id = new System.Data.DataColumn("Indice", System.Type.GetType("System.Byte"));
			System.Data.DataColumn desc = new System.Data.DataColumn("Descrizione", System.Type.GetType("System.String"));
			ds.Tables[0].Columns.Add(id);
			ds.Tables[0].Columns.Add(desc);

			ds.Tables[0].Rows.Add(0, "_Low");
			ds.Tables[0].Rows.Add(1, "_Medium");
			ds.Tables[0].Rows.Add(2, "_High");

			cb.ItemsSource = ds.Tables[0].DefaultView;
			// DataColumn.ToString gives the column name here, so the paths become "Descrizione"
			// and "Indice".
			cb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
			cb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();

		}
		public void StructToForm()
		{
			sldVolumeIn.Value = _BRASATEC_Struct.Gsm.VolumeIn;
			sldVolumeOut.Value = _BRASATEC_Struct.Gsm.VolumeOut;
			cmbVolumeBalance.SelectedValue = _BRASATEC_Struct.Gsm.VolumeBalance;
			txtApn.Text = _BRASATEC_Struct.Gprs.APN_Name;
			txtUser.Text = _BRASATEC_Struct.Gprs.User_APN;
			txtPassword.Text = _BRASATEC_Struct.Gprs.Pass_APN;

		}
		public void FormToStruct()
		{
			// The cast truncates fractional slider values, so 7.6 becomes 7.
			_BRASATEC_Struct.Gsm.VolumeIn = (byte)sldVolumeIn.Value;
			_BRASATEC_Struct.Gsm.VolumeOut = (byte)sldVolumeOut.Value;
			// SelectedValue is the boxed byte from the "Indice" column, so unboxing it as byte
			// matches its type exactly. With no item selected the stored value is kept.
			if (cmbVolumeBalance.SelectedValue != null)
				_BRASATEC_Struct.Gsm.VolumeBalance = (byte)cmbVolumeBalance.SelectedValue;
			_BRASATEC_Struct.Gprs.APN_Name = txtApn.Text;
			_BRASATEC_Struct.Gprs.User_APN = txtUser.Text;
			_BRASATEC_Struct.Gprs.Pass_APN = txtPassword.Text;
		}

		#region SLIDER
		private void sldVolumeIn_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
		}

		private void sldVolumeOut_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
		} 
		#endregion
	}
}
