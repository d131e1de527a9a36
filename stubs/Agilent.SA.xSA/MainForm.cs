// Stands in for the instrument application's main window (Agilent.SA.xSA.exe): the container form
// that dialogs open beside, the application container, and the WinForms presentation.
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.SA.Data;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;

namespace Agilent.SA.xSA
{
	public class MainForm : Form, IContainerForm, IApplicationContainer, IPresentation, IFrontPanelInputXA
	{
		private readonly TextBox _info = new TextBox();
		private object _currentApplication;

		public MainForm(XsaConfiguration config)
		{
			ClientSize = new Size(640, 480);
			_info.Multiline = true;
			_info.ReadOnly = true;
			_info.ScrollBars = ScrollBars.Both;
			_info.WordWrap = false;
			_info.Font = new Font(FontFamily.GenericMonospace, 9f);
			_info.Dock = DockStyle.Fill;
			Controls.Add(_info);
		}

		/// <summary>Shows the configuration the application runs as, and its measurement.</summary>
		public void ShowHost(HostServices host)
		{
			// the title names the configuration when several are enabled; LaunchXSA looks for that name in it
			Text = ControlsHelper.AddConfigNameToTitle(ProductNames.CompanyName + " " + host.SystemApplication.ModelDescription);
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Process configuration: {0} ({1})", host.Config.CurrentProcessConfig.DisplayName, host.Config.CurrentProcessConfigName).AppendLine();
			sb.AppendFormat("Instrument: {0} {1}, serial {2}, firmware {3}", host.SystemApplication.Model, host.SystemApplication.ModelDescription,
				host.SystemApplication.SerialNumber, host.SystemApplication.FirmwareLevel).AppendLine();
			if (host.Measurement != null)
			{
				// the measurement's parameters and their values, by name
				_currentApplication = host.Measurement;
				sb.AppendLine().AppendFormat("Measurement: {0}", host.Measurement).AppendLine();
				ArrayList names = new ArrayList(host.Measurement.DataDictionary.Keys);
				names.Sort(StringComparer.Ordinal);
				foreach (string name in names)
					sb.AppendFormat("  {0} = {1}", name, FormatItem(host.Measurement.DataDictionary[name])).AppendLine();
			}
			_info.Text = sb.ToString().Replace("\n", Environment.NewLine).Replace("\r" + Environment.NewLine, Environment.NewLine);
			_info.Select(0, 0);
		}

		private static string FormatItem(object item)
		{
			IParameterArray array = item as IParameterArray;
			if (array == null)
				return Convert.ToString(item);
			string[] values = new string[array.Size];
			for (int i = 0; i < values.Length; i++)
				values[i] = Convert.ToString(array[i]);
			return "{" + string.Join(", ", values) + "}";
		}

		/// <summary>The measurement application that runs in this window.</summary>
		public object CurrentApplication
		{
			get { return _currentApplication; }
		}

		public UiType CurrentPresentation
		{
			get { return UiType.Winforms; }
		}

		/// <summary>
		/// Front-panel key input: the key code (Keys with modifiers) is pressed on the window that has the focus,
		/// its form seeing it first when the form previews keys.
		/// </summary>
		public void KeyInput(int keyCode)
		{
			MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (Form form in System.Windows.Forms.Application.OpenForms)
			{
				if (!form.ContainsFocus)
					continue;
				Control focus = form;
				while (focus is ContainerControl && ((ContainerControl)focus).ActiveControl != null)
					focus = ((ContainerControl)focus).ActiveControl;
				KeyEventArgs e = new KeyEventArgs((Keys)keyCode);
				if (form.KeyPreview && focus != form)
					onKeyDown.Invoke(form, new object[] { e });
				if (!e.Handled && !focus.IsDisposed)
					onKeyDown.Invoke(focus, new object[] { e });
				return;
			}
		}
	}
}
