// Stands in for the instrument application's service set-up (Agilent.SA.xSA.exe): creates the host's
// services and hands them to InstrumentServiceProvider, where the library finds them.
using System;
using System.Threading;
using Agilent.Physics;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LicenseServer;
using Agilent.SA.PlatformDatabase;
using Agilent.SA.SystemInternal;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;

namespace Agilent.SA.xSA
{
	public class HostServices
	{
		public HostServices(XsaConfiguration config, MainForm form)
		{
			Config = config;
			Form = form;
			SystemApplication = new SystemApplication(config);
			MessageService = new MessageService();
			DiagRuntimeData = new DiagRuntimeData();
			Physics = new PhysicsRequestFactory();
			PlatformDatabase = new SimulatedPlatformDatabase(Physics.Instrument.PlatformDatabase);
			SystemData = new SystemDataService(Physics.Instrument.PlatformDatabase);
		}

		public XsaConfiguration Config { get; private set; }

		public MainForm Form { get; private set; }

		public SystemApplication SystemApplication { get; private set; }

		public MessageService MessageService { get; private set; }

		public DiagRuntimeData DiagRuntimeData { get; private set; }

		/// <summary>The hardware: the physics layer's simulated instrument.</summary>
		public PhysicsRequestFactory Physics { get; private set; }

		public SimulatedPlatformDatabase PlatformDatabase { get; private set; }

		/// <summary>The system parameters and the system data dictionary.</summary>
		public SystemDataService SystemData { get; private set; }

		/// <summary>The measurement of this process, built once the services are registered.</summary>
		public Measurement Measurement { get; private set; }

		/// <summary>Registers every service; call on the UI thread once the main window exists.</summary>
		public void Register()
		{
			InstrumentServiceProvider.AddService<IxSAConfiguration>(Config);
			InstrumentServiceProvider.AddService<IContainerForm>(Form);
			InstrumentServiceProvider.AddService<IApplicationContainer>(Form);
			InstrumentServiceProvider.AddService<IPresentation>(Form);
			// the UI thread's context, for ControlsHelper and TaskExtensionMethods
			InstrumentServiceProvider.AddService<SynchronizationContext>(SynchronizationContext.Current);
			InstrumentServiceProvider.AddService<ISystemApplication>(SystemApplication);
			InstrumentServiceProvider.AddService<ISystemState>(SystemApplication);
			InstrumentServiceProvider.AddService<IMessageService>(MessageService);
			InstrumentServiceProvider.AddService<IDiagRuntimeData>(DiagRuntimeData);
			InstrumentServiceProvider.AddService<ILicenseHandler>(new RefusingLicenseHandler());
			InstrumentServiceProvider.AddService<IPhysicsRequestFactories>(new SimulatedPhysicsRequestFactories(Physics));
			InstrumentServiceProvider.AddService<IPlatformDatabase>(PlatformDatabase);
			InstrumentServiceProvider.AddService<IActiveDatabase>(new ActiveDatabase(PlatformDatabase.Table));
			InstrumentServiceProvider.AddService<IFpgaData>(new FpgaData());
			InstrumentServiceProvider.AddService<ISystemDataService>(SystemData);
			// IoUtils's start-up copy of the platform database, which the I/O manager sets
			IoUtils.SystemPlatformDatabase = Physics.Instrument.PlatformDatabase;

			// the library's message catalogs, under the name the library asks for
			SAResourceManagerFactory resources = new SAResourceManagerFactory();
			resources.CreateResourceManager("Application", typeof(SAResourceManagerFactory).Assembly.Location);
			resources.CreateResourceManager("BaseInstrument", typeof(SAResourceManagerFactory).Assembly.Location);
			resources.CreateResourceManager("common", typeof(SAResourceManagerFactory).Assembly.Location);
			InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(resources);
		}

		/// <summary>Builds the measurement over the registered services; the window then hosts it.</summary>
		public void BuildMeasurement()
		{
			Measurement = Measurement.Build(Config.CurrentProcessConfig.DisplayName, SystemData);
		}
	}
}
