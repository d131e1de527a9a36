// Stands in for the instrument application's save and recall commands (Agilent.SA.xSA.exe): the
// measurement's state saved to and recalled from registers (*SAV, *RCL) and files
// (:MMEMory:STORe:STATe, :MMEMory:LOAD:STATe) through the library's SerializeService.
using System;
using System.Collections;
using System.IO;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Utils;
using Agilent.Scpi.DynamicCommunication;
using Keysight.Ccl.Api;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;

namespace Agilent.SA.xSA
{
	public class SaveRecallCommands
	{
		/// <summary>Registers are files of this name's suffix under SerializeService.RegistersDirectory.</summary>
		public const string RegisterSuffix = ".state";

		private readonly DataDictionary _measurement;

		public SaveRecallCommands(DataDictionary measurement)
		{
			_measurement = measurement;
		}

		public void AddTo(ScpiTree tree)
		{
			AddCommand(tree, "*SAV", new Action<int>(SaveRegister), new ScpiNumericParameter<int>(new IntDataElement(0)));
			AddCommand(tree, "*RCL", new Action<int>(RecallRegister), new ScpiNumericParameter<int>(new IntDataElement(0)));
			AddCommand(tree, ":MMEMory:STORe:STATe", new Action<string>(StoreState), new Keysight.Ccl.Api.UI.Scpi.StringParameter(new StringDataElement("")));
			AddCommand(tree, ":MMEMory:LOAD:STATe", new Action<string>(LoadState), new Keysight.Ccl.Api.UI.Scpi.StringParameter(new StringDataElement("")));
		}

		private static void AddCommand(ScpiTree tree, string path, Delegate action, ScpiParameter argument)
		{
			ScpiUtil.CreateOrUpdateNode(tree, path, new ScpiCommand(new[] { argument }, new CommandUIAction(action, null, argument.Setting)), null);
		}

		private void SaveRegister(int register)
		{
			SerializeService.Save(_measurement.GetDataCollection((int)SaveRecallType.Measurement), register, RegisterSuffix);
		}

		private void RecallRegister(int register)
		{
			Recall(SerializeService.Recall(register, RegisterSuffix));
		}

		/// <summary>Saves the state to a file: SOAP for an .xml file, binary for any other.</summary>
		private void StoreState(string file)
		{
			string path = StatePath(file);
			if (path == null)
				return;
			FileType type = Path.GetExtension(path).ToLower() == ".xml" ? FileType.Soap : FileType.Binary;
			SerializeService.Save(_measurement.GetDataCollection((int)SaveRecallType.Measurement), path, type);
		}

		private void LoadState(string file)
		{
			string path = StatePath(file);
			if (path != null)
				Recall(SerializeService.Recall(path));
		}

		private void Recall(Hashtable state)
		{
			// a missing or unreadable file has posted its error and gives no state
			if (state != null)
				_measurement.SetDataCollection(state);
		}

		/// <summary>A file name without a folder is in the application's state folder; an empty name posts the file name error and gives null.</summary>
		private static string StatePath(string file)
		{
			string path = Path.Combine(SaveRecallHelper.GetStateDefaultDirectory("SA"), file);
			if (file.Length > 0)
				return path;
			InstrumentServiceProvider.GetService<IMessageService>().PostErrorMsg(ScpiStatusNumber.FileNameError, path);
			return null;
		}
	}
}
