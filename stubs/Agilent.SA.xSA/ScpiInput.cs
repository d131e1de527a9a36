// Stands in for the instrument application's SCPI input (Agilent.SA.xSA.exe), which takes program
// messages from its LAN, GPIB and USB servers: here they are the lines of standard input. Each line runs
// through the SCPI tree on the UI thread and each query's answer is printed on standard output. The tree
// holds *RST, :SYSTem:ERRor? and the commands of every parameter of the measurement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.Serialize;
using Agilent.SA.Utils;
using Agilent.Scpi.DynamicCommunication;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;

namespace Agilent.SA.xSA
{
	public class ScpiInput
	{
		private readonly SAScpiFactory _factory = new SAScpiFactory();
		private readonly MessageService _messages;
		private readonly DataDictionary _measurement;

		public ScpiInput(MessageService messages, DataDictionary measurement)
		{
			_messages = messages;
			_measurement = measurement;

			ScpiUtil.CreateOrUpdateNode(_factory.ScpiTree, "*RST", new ScpiCommand(null, new CommandUIAction(new Action(Reset), null)), null);

			IntDataElement number = new IntDataElement(0);
			StringDataElement text = new StringDataElement("");
			Action nextError = delegate
			{
				KeyValuePair<int, string> error = _messages.NextError();
				number.Value = error.Key;
				text.Value = error.Value;
			};
			ScpiUtil.CreateOrUpdateNode(_factory.ScpiTree, ":SYSTem:ERRor", null, new ScpiQuery(null, new QueryUIAction(nextError, null),
				new ScpiNumericParameter<int>(number), new Keysight.Ccl.Api.UI.Scpi.StringParameter(text)));

			RegisterParameters();
			new SaveRecallCommands(_measurement).AddTo(_factory.ScpiTree);
			new DataExportCommands(_measurement).AddTo(_factory.ScpiTree);
		}

		public ScpiTree ScpiTree
		{
			get { return _factory.ScpiTree; }
		}

		/// <summary>*RST: presets the measurement.</summary>
		private void Reset()
		{
			_measurement.PresetDataObjects(SaveRecallType.Measurement);
		}

		/// <summary>
		/// Puts every parameter of the measurement on the tree: a parameter that builds its own nodes
		/// (CreateScpi with an extender) does so, any other gets a command and query at a node named after its key, without its spaces.
		/// </summary>
		private void RegisterParameters()
		{
			ScpiExtender extender = new ScpiExtender();
			foreach (DictionaryEntry entry in _measurement)
			{
				if (entry.Value == null)
					continue;
				MethodInfo createScpi = entry.Value.GetType().GetMethod("CreateScpi", new Type[] { typeof(ScpiExtender) });
				if (createScpi != null)
				{
					createScpi.Invoke(entry.Value, new object[] { extender });
				}
				else if (entry.Value is IScpiProvider)
				{
					// a SCPI mnemonic has no spaces: "Center Frequency" is :CenterFrequency (short form :CF)
					string node = ":" + entry.Key.ToString().Replace(" ", "");
					extender.SetScpiCommand(entry.Value, node);
					extender.SetScpiQuery(entry.Value, node);
				}
			}
			_factory.AddScpiExtender(extender);
		}

		/// <summary>
		/// Runs the lines of standard input on the form's thread until the input ends or SCPI is blocked,
		/// then closes the form.
		/// </summary>
		public void Start(Form form, ScpiServer server)
		{
			Thread reader = new Thread(delegate()
			{
				string line;
				while (!server.IsBlocked && (line = Console.In.ReadLine()) != null)
				{
					if (server.IsBlocked)
						break;
					List<string> answers = (List<string>)form.Invoke(new Func<List<string>>(delegate { return ScpiTree.Execute(line); }));
					foreach (string answer in answers)
						Console.Out.WriteLine(answer);
					Console.Out.Flush();
				}
				if (!server.IsBlocked)
					form.BeginInvoke(new Action(form.Close));
			});
			reader.IsBackground = true;
			reader.Name = "SCPI input";
			reader.Start();
		}
	}
}
