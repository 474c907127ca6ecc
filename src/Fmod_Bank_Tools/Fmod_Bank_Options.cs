/*
 * Builds a small fixed dialog whose two controls write into the shared Global.format and
 * Global.quality as soon as they change, so Build sees the choice with no OK step.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Fmod_Bank_Tools
{
	/// <summary>
	/// Chooses the format and Vorbis quality that Build hands to fsbankcl.
	/// </summary>
	class Fmod_Bank_Options : Form
	{
		public Fmod_Bank_Options()
		{
			ComboBox format_comboBox = new ComboBox
			{
				DropDownStyle = ComboBoxStyle.DropDownList,
				Location = new Point(120, 12),
				Name = "format_comboBox"
			};
			// The encoder's formats, as fsbankcl spells them.
			format_comboBox.Items.AddRange(new object[] { "PCM", "Vorbis", "FADPCM" });
			// The selection is set before the handler is attached, so showing the current format
			// does not write back to Global.
			format_comboBox.SelectedItem = Global.format;
			format_comboBox.SelectedIndexChanged += (sender, e) => Global.format = (string)format_comboBox.SelectedItem;

			// Initializers run in order, so Minimum and Maximum are in place before Value. A
			// Global.quality outside 1 to 100 throws here, because NumericUpDown rejects
			// out-of-range values.
			NumericUpDown quality_numericUpDown = new NumericUpDown
			{
				Minimum = 1,
				Maximum = 100,
				Value = Global.quality,
				Location = new Point(120, 44),
				Name = "quality_numericUpDown"
			};
			// Any fraction is dropped by the cast, though with no DecimalPlaces set the values
			// stay whole.
			quality_numericUpDown.ValueChanged += (sender, e) => Global.quality = (int)quality_numericUpDown.Value;

			Controls.Add(new Label { Text = "Format", Location = new Point(12, 15), AutoSize = true });
			Controls.Add(format_comboBox);
			Controls.Add(new Label { Text = "Vorbis Quality", Location = new Point(12, 46), AutoSize = true });
			Controls.Add(quality_numericUpDown);
			ClientSize = new Size(260, 84);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Text = "Fmod Bank Options";
		}
	}
}
