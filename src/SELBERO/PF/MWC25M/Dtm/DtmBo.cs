/*
 * Describes one CAN/J1939 distance sensor model to a device type manager framework through the
 * CanBaseBo base class. The constructor registers a single bus category, and the overridden
 * properties return fixed identity strings and the shared build date. OnInitializeDataset builds
 * everything else once for a given descriptor: UI functions, data items keyed by VAR ids, CAN
 * commands that read and write those items, cyclic readers for live values, and a print menu tree
 * that refers to the same ids. A disabled echo-array reader is kept in a field and exposed
 * internally. Its EnabledChanged event switches which of the echo start and stop buttons is
 * visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using CWGenericBase;
using FenviRa;
using SELBERO.DTM;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Functions;
using SELBERO.DTM.Printing;
using SELBERO.PF.MWC25M.Dtm.DeviceDescription;
using SELBERO.PROTOCOL.CAN.Cmds;
using SELBERO.PROTOCOL.CAN.BusinessObject;
using SELBERO.PF.MWC25M.Dtm.DataItems;
using SELBERO.DTM.Communication;
using SELBERO.PF.MWC25M.Dtm.Cmds;

namespace SELBERO.PF.MWC25M.Dtm
{
	/// <summary>
	/// Keeps the class hidden from COM even if the assembly is COM-visible, so the framework
	/// reaches it through .NET types only.
	/// </summary>
	[ComVisible(false)]
	public class DtmBo : CanBaseBo
	{
		#region Variables


		/// <summary>
		/// Holds the bus categories this DTM supports. It is built in the constructor and returned
		/// as the same list instance by DtmBusCategoryList.
		/// </summary>
		List<DeviceBusCategory> m_DtmBusCategoryList;
        /// <summary>
        /// Fast cyclic reader for the echo array. It stays null until OnInitializeDataset runs, and
        /// is disabled after creation so echo sampling only runs when something enables it.
        /// </summary>
        CyclicCmdReader m_CyclicEchoArrayReader;
        /// <summary>
        /// Descriptor cast from the argument of OnInitializeDataset. It is null before that method
        /// runs.
        /// </summary>
        MWD25MDeviceDescriptor m_DeviceDescriptor;
        

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="datapath"> External path for datadictionary</param>
		public DtmBo(string datapath)
			: base(datapath, true, true)
		{
			// The list must exist before any caller reads DtmBusCategoryList, so it is created
			// here and not lazily.
			m_DtmBusCategoryList = new List<DeviceBusCategory>( );

			// Registers exactly one category, with communication type CAN. The GUID and name
			// strings are passed through unchanged to DeviceBusCategory.
			m_DtmBusCategoryList.Add( new DeviceBusCategory( "DFD23F87-1FFD-445E-90E0-E0BDB6E480D2", "PFJ1939", enumCommunicationType.CAN ) );
		}

		#endregion

		#region Properties

		protected override string DtmDescription
		{
			get
			{
				// Looks up the localized text by the name of the enum member. Renaming
				// LabelDeviceDescription therefore changes the lookup key as well as the code.
				return this.GetLangString( VAR.LabelDeviceDescription.ToString( ), "" );
			}
		}

		protected override string DtmName
		{
			get
			{
                // Fixed model name returned to the framework. It does not depend on the descriptor
                // passed later to OnInitializeDataset.
                return "MWC25M-L2M-B16-V15";
			}
		}

		protected override string DtmVendorName
		{
			get
			{
                return "Example Sensors";
			}
		}

		protected override string DtmMainVersion
		{
			get
			{
                // The main version string is kept apart from DtmVersion below. Both are plain
                // literals, so a release must update them separately.
                return "0.1.0";
			}
		}

		protected override string DtmVersion
		{
			get
			{
                // The same literal is written into the VarDtmVersion data item in
                // OnInitializeDataset. When the version changes, both places must change together,
                // or the displayed and printed version will differ from the reported one.
                return "0.1.0.3";
			}
		}

		protected override DateTime DtmVersionDate
		{
			get
			{
				// Shares its source with VarDtmBuildDate, which shows this constant as a short
				// date string. Changing the constant updates both the reported date and the
				// printed date.
				return DtmConsts.CDEV_DATE;
			}
		}

		protected override IList<DeviceBusCategory> DtmBusCategoryList
		{
			get
			{
				// Returns the field itself, not a copy. Any change a caller makes through the
				// IList is seen by later reads.
				return m_DtmBusCategoryList;
			}
		}

        /// <summary>
        /// Gets the Sourcebo CyclicDataReader for OnlineHandling
        /// </summary>
        internal CyclicCmdReader CyclicEchoArrayReader
        {
            get
            {
                // Lets other classes in the assembly enable or disable echo sampling. It returns
                // null if read before OnInitializeDataset has created the reader.
                return this.m_CyclicEchoArrayReader;
            }
        }
		#endregion

		#region Methods

		protected override DeviceDescriptorList GetDeviceDescriptorList( )
		{
			// Builds the descriptor folder under the machine-wide application data folder. On a
			// typical Windows system this resolves below C:\ProgramData, followed by the vendor
			// folder path. Path.Combine keeps the relative part's backslashes as written.
			string commonDataPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), "Example Sensors\\DTM\\PFMWC25MJ1939Dtm" );
			// Descriptors are looked up both in the external data path given to the constructor
			// and in the common folder built above.
			return new MWD25MDeviceDescriptorList( this.DataPath, commonDataPath );
		}

		/// <summary>
		/// Registers the whole dataset for one device descriptor. Every later lookup by VAR id,
		/// including the echo button handler and the print variables, depends on the items added
		/// here. devdesc must be an MWD25MDeviceDescriptor: otherwise the cast gives null and the
		/// first descriptor member access throws NullReferenceException.
		/// </summary>
		protected override void OnInitializeDataset( DeviceDescriptor devdesc )
		{
			// Paired with TraceOut at the end. No try/finally surrounds the body, so an exception
			// in between leaves TraceOut unreached.
			Tracer.TraceIn( );


			// The configuration function id is reused by DataItemPrint further down, so printing
			// is tied to this function.
			UIStandardFunction uiFunction = new UIStandardFunction( DtmConsts.CFUNCID_CONFIGURATION, "PFMWC25MJ1939Dtm.ConfigurationControl", enumUIStandardType.DisplayName );
			// The print root below is named with the same ControlParameter string, which links
			// this function's printout to that menu tree.
			uiFunction.PrintVariable = VAR.ControlParameter;
			this.AddFunction( uiFunction );

            // Hidden function marked BeforeOnline. VAR.Invalid is passed as its variable, so no
            // real data item backs it.
            UIUserFunction userOnlineFunction = new UIUserFunction(DtmConsts.CFUNCID_CONNECTDATAVALIDATION, "PFMWC25MJ1939Dtm.ConnectDataValidation", VAR.Invalid);
            userOnlineFunction.IsVisible = false;
            userOnlineFunction.FunctionType = enumFunctionType.BeforeOnline;
            this.AddFunction(userOnlineFunction);
            
			// Log settings UI is registered but hidden. The log settings button item created later
			// uses the ButtonLogSettings id, not this function's id.
			UIUserFunction uiLogSettings = new UIUserFunction( DtmConsts.CFUNCID_LOGSETTINGS, "PFMWC25MJ1939Dtm.LogSettingsControl", VAR.DisplayLogSettings );
			uiLogSettings.IsVisible = false;
			this.AddFunction( uiLogSettings );
            
			// The help action reads its file name from VarHelpFile. That item is only added
			// further down, so the action must not resolve it during AddFunction.
			this.AddFunction( new ActionShowHelp( DtmConsts.CFUNCID_HELP, this, VAR.LabelHelp, VAR.VarHelpFile ) );

			MWD25MDeviceDescriptor descriptor = devdesc as MWD25MDeviceDescriptor;
			// Stored for later use. The local descriptor is used directly for the rest of this
			// method.
			m_DeviceDescriptor = descriptor;

			this.AddDataItem( new DataItem<string>( VAR.VarValidateVariable, "", false ) );
			this.AddDataItem( new DataItem<string>( VAR.VarLastValidationFailVariable, "", false ) );
			// Tells the base class which two string items hold the variable being validated and
			// the last one that failed. Their enum values are passed as ints.
			this.SetValidationVariables((int)VAR.VarValidateVariable, (int)VAR.VarLastValidationFailVariable);
            
            this.AddDataItem(new DataItem<string>(VAR.ControlParameter, "", false));
			// Starts with the descriptor's device name, then is reset on disconnect and refilled
			// by the 0x5008 command when online. "-/-" is passed as an extra constructor value,
			// which is also the placeholder other online-only strings start with.
			this.AddDataItem( new DataItem<string>( VAR.VarDeviceName, devdesc.DeviceName, false, "-/-" ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );
			this.AddDataItem( new DataItem<string>( VAR.VarDevicePicture, devdesc.DevicePicture, false ) );
			this.AddDataItem( new DataItem<int>( VAR.VarTrendMax, devdesc.TrendMaxValue, false ) );
			// Kept in a local because its value is read right away when building the J1939
			// address. At that point it is still 0.
			DataItem<int> nodeIdentityNumber = new DataItem<int>( VAR.VarNodeIdentityNumber, 0, true );
			this.AddDataItem( nodeIdentityNumber );

			// Serializes the descriptor's J1939 name fields into one CSV line that seeds the
			// address item. VendorId is narrowed to ushort, and in an unchecked context only the
			// low 16 bits survive: 70000 would become 4464. The identity number is the 0 set just
			// above, so the seeded line always carries 0 there.
			string nodeAddressCsv = new CanJ1939AddressInfo(
					descriptor.ArbitraryAddressCapable,
					descriptor.IndustryGroup,
					descriptor.VehicleSystemInstance,
					descriptor.VehicleSystem,
					descriptor.Function,
					descriptor.FunctionInstance,
					descriptor.ECUInstance,
					(ushort)descriptor.VendorId,
					(uint)nodeIdentityNumber.Value
				).SerializeToCSVLine( );
			this.AddDataItem( new DataItemJ1939AddressInfo( VAR.VarNodeAddress, this, nodeAddressCsv ) );
			this.AddDataItem( new DataItem<int>( VAR.VarRangeMax, descriptor.RangeMax, false ) );
			this.AddDataItem( new DataItem<int>( VAR.VarAutoAmplitudeOffset, descriptor.AutoAmplitudeOffset, false ) );
			this.AddDataItem( new DataItem<int>( VAR.VarAutoDistanceOffset, descriptor.AutoDistanceOffset, false ) );
			this.AddDataItem( new DataItemHelpFileName( VAR.VarHelpFile, this ) );
			this.AddDataItem( new DataItemHelp( VAR.ButtonHelp, this, VAR.VarHelpFile ) );
			this.AddDataItem( new DataItemExportData( VAR.ButtonSaveData, this, false ) );
			this.AddDataItem( new DataItemImportData( VAR.ButtonLoadData, this ) );
			this.AddDataItem( new DataItemPrint( VAR.ButtonPrint, this, DtmConsts.CFUNCID_CONFIGURATION ) );
			// Also seeded from DeviceName, but unlike VarDeviceName it is not reset on disconnect.
			// It keeps the descriptor name for the About print section.
			this.AddDataItem( new DataItem<string>( VAR.VarDeviceGroup, devdesc.DeviceName, false ) );
			this.AddDataItem( new DataItem<string>( VAR.VarDtmVersion, "0.1.0.3", false ) );
			this.AddDataItem( new DataItem<string>( VAR.VarDtmBuildDate, SELBERO.PF.MWC25M.Dtm.DtmConsts.CDEV_DATE.ToShortDateString( ), false ) );
			// Manufacturer, family, part number and operating hours start as "-/-", are read-only
			// offline and online, and are reset on disconnect. They only show device values while
			// a connection is open.
			this.AddDataItem( new DataItem<string>( VAR.VarDeviceManufacturer, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );
			this.AddDataItem( new DataItem<string>( VAR.VarDeviceFamily, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );
			this.AddDataItem( new DataItem<string>( VAR.VarDevicePartNumber, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );
			// VarDeviceSerial uses its own item class. It is filled by the 0x2010 command with
			// second number 5.
			this.AddDataItem( new DataItemSerialNumber( this, VAR.VarDeviceSerial ) );
			// The three tags are device variables. Each is written and read through a 0x2010
			// command registered below with the same flags as the other configuration commands.
			this.AddDataItem( new DataItem<string>( VAR.VarFunctionTag, "", true ) { IsDeviceVariable = true} );
			this.AddDataItem( new DataItem<string>( VAR.VarLocationTag, "", true ) { IsDeviceVariable = true } );
			this.AddDataItem( new DataItem<string>( VAR.VarApplicationTag, "", true ) { IsDeviceVariable = true } );
			this.AddDataItem( new DataItem<string>( VAR.VarOperationHours, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );
			this.AddDataItem( new DataItem<int>( VAR.VarTransmitPGN, 0, true ) { IsDeviceVariable = true } );
			this.AddDataItem( new DataItem<int>( VAR.VarMeasurementMode, 0, true ) { IsDeviceVariable = true } );
			this.AddDataItem( new DataItem<int>( VAR.VarFilterMode, 0, true ) { IsDeviceVariable = true } );
			this.AddDataItem( new DataItem<int>( VAR.VarFilterStrength, 0, true ) { IsDeviceVariable = true } );
			// Foreground and background suppression are shown in mm, and both velocity limits in
			// cm/s. The defaults are 0 for all but the maximum velocity, which starts at 8000.
			this.AddDataItem( new DataItem<int>( VAR.VarForegroundSuppression, 0, true ) { IsDeviceVariable = true, Unit = "mm" } );
			this.AddDataItem( new DataItem<int>( VAR.VarBackgroundSuppression, 0, true ) { IsDeviceVariable = true, Unit = "mm" } );
			this.AddDataItem( new DataItem<int>( VAR.VarMinVelocitySuppression, 0, true ) { IsDeviceVariable = true, Unit = "cm/s" } );
			this.AddDataItem( new DataItem<int>( VAR.VarMaxVelocitySuppression, 8000, true ) { IsDeviceVariable = true, Unit = "cm/s" } );
			// The rate defaults to 1 with unit Hz, and is sent to the device through a
			// CanCmdUShort command below.
			this.AddDataItem( new DataItem<int>( VAR.VarMeasurementRate, 1, true ) { IsDeviceVariable = true, Unit = "Hz" } );
			this.AddDataItem( new DataItem<int>( VAR.VarLEDConfiguration, 0, true ) { IsDeviceVariable = true } );
            // Echo sample and display modes are not device variables, unlike the configuration
            // values above. They are not bound to any command here.
            this.AddDataItem(new DataItem<int>(VAR.VarEchoSampleMode, 0, true ));
            this.AddDataItem(new DataItem<int>(VAR.VarEchoDisplayMode, 1, true));
            // The start and stop buttons are swapped visible and hidden by
            // CyclicEchoArrayReader_EnabledChanged, which looks both up by these ids.
            this.AddDataItem(new DataItemEchoSampleStart(VAR.ButtonEchoSampleStart, this));
            this.AddDataItem(new DataItemEchoSampleStop(VAR.ButtonEchoSampleStop, this));
            this.AddDataItem(new DataItemImportEchoData(VAR.ButtonEchoLoadFile, this));
            this.AddDataItem(new DataItemExportEchoData(VAR.ButtonEchoSaveFile, this));
            // Holds the echo data filled by the 0x4100 command, kept as a string.
            this.AddDataItem(new DataItem<string>(VAR.VarEchoArray, "", false ));
            // The selected echo's index, distance, amplitude and frequency start as "-/-". None of
            // them is reset on disconnect.
            this.AddDataItem(new DataItem<string>(VAR.VarSelectedEchoIndex, "-/-", false));
            this.AddDataItem(new DataItem<string>(VAR.VarSelectedEchoDistance, "-/-", false) { Unit = "mm" });
            this.AddDataItem(new DataItem<string>(VAR.VarSelectedEchoAmpltude, "-/-", false));
            this.AddDataItem(new DataItem<string>(VAR.VarSelectedEchoFrequency, "-/-", false));
			this.AddDataItem( new DataItemCmdRestoreFactorySettings( VAR.ButtonRestoreFactorySettings, this ) );
			// The link button and the product details text both take the descriptor's WEBLink
			// value.
			this.AddDataItem( new DataItemCmdWebLink( VAR.ButtonProductWebSite, this, descriptor.WEBLink ) );
			this.AddDataItem( new DataItem<string>( VAR.VarHardwareRevision, "-/-", false ) { ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );
			this.AddDataItem( new DataItem<string>( VAR.VarFirmwareRevision, "-/-", false ) { ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );
			this.AddDataItem( new DataItem<string>( VAR.VarProductDetails, descriptor.WEBLink, false ) );
			// The distance texts are reset on disconnect. The numeric distance, velocity and
			// signal quality items below are not, and keep their last values.
			this.AddDataItem( new DataItem<string>( VAR.VarDistanceText, "-/-", false ) { ResetOnlineValueOnDisconnect = true } );
			this.AddDataItem( new DataItem<string>( VAR.VarDistanceTextSimple, "-/-", false ) { ResetOnlineValueOnDisconnect = true } );
			this.AddDataItem( new DataItem<string>( VAR.VarTrendData, "", false ) );
            this.AddDataItem(new DataItem<int>(VAR.VarDistance, 0, false));
			this.AddDataItem( new DataItem<int>( VAR.VarVelocity, 0, false ) );
			this.AddDataItem( new DataItem<int>( VAR.VarSignalQuality, 0, false ) );

			this.AddDataItem( new DataItemLogStart( VAR.ButtonLogStart, this ) );
			// Stop starts hidden while Start stays visible. No handler in this class changes these
			// two.
			this.AddDataItem( new DataItemLogStop( VAR.ButtonLogStop, this ) { IsVisible = false } );

			this.AddDataItem( new DataItemTrendSave( VAR.ButtonTrendSave, this ) );
			this.AddDataItem( new DataItemTrendOpen( VAR.ButtonTrendOpen, this ) );
			// Trend cycle time defaults to 2, and the three trend channel switches default to 1.
			this.AddDataItem( new DataItem<int>( VAR.VarTrendCycleTime, 2, true ) );
			this.AddDataItem( new DataItem<int>( VAR.VarTrendFollowMode, 1, true ) );
			this.AddDataItem( new DataItem<string>( VAR.VarTrendDataLoad, "", false ) );
			this.AddDataItem( new DataItem<int>( VAR.VarTrendDISTANCE, 1, true ) );
			this.AddDataItem( new DataItem<int>( VAR.VarTrendVelocity, 1, true ) );
			this.AddDataItem( new DataItem<int>( VAR.VarTrendSignalQuality, 1, true ) );

			DataItemLogSettings logSettings = new DataItemLogSettings( VAR.ButtonLogSettings, this );
			this.AddDataItem( logSettings );
			// Cancel and OK are built on the logSettings item, not on this object, so logSettings
			// must be created first and they act on it.
			this.AddDataItem( new DataItemLogCancel( VAR.ButtonLogCancel, logSettings ) );
			this.AddDataItem( new DataItemLogOK( VAR.ButtonLogOK, logSettings ) );

			this.AddDataItem( new DataItemLogActive( VAR.VarLogActive, this ) );
			this.AddDataItem( new DataItem<string>( VAR.VarLogFilename, "", true ) );
			this.AddDataItem( new DataItemLogMode( VAR.VarLogMode, this ) );
			this.AddDataItem( new DataItem<int>( VAR.VarLogDateMode, 0, true ) );
			// Tolerance mode and limit mode are read-only only in the offline dataset.
			this.AddDataItem( new DataItem<int>( VAR.VarLogToleranceMode, 0, true ) { ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );
			this.AddDataItem( new DataItem<int>( VAR.VarLogToleranceUnit, 0, true ) );
			this.AddDataItem( new DataItem<float>( VAR.VarLogToleranceValue, 0, true ) );
			this.AddDataItem( new DataItem<int>( VAR.VarLogLimitMode, 0, true ) { ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue } );

			this.AddDataItem( new DataItem<float>( VAR.VarLogLimitValue, 0, true ) { Unit = "mm" } );
			this.AddDataItem( new DataItem<int>( VAR.VarLogLimitTrigger, 0, true ) );
			this.AddDataItem( new DataItem<int>( VAR.VarLogOutput1, 0, true ) { IsVisible = false } );
			this.AddDataItem( new DataItem<int>( VAR.VarLogOutput2, 0, true ) { IsVisible = false } );
			// The log interval defaults to 5. The before and after counts default to 0.
			this.AddDataItem( new DataItem<int>( VAR.VarLogTimeInterval, 5, true ) );
			this.AddDataItem( new DataItem<int>( VAR.VarLogBefore, 0, true ) );
			this.AddDataItem( new DataItem<int>( VAR.VarLogAfter, 0, true ) );


			// Each J1939 identification value exists twice, as a decimal and a hex string. One
			// CanCmdStringHEX command below fills each pair, and both start as "-/-" and are reset
			// on disconnect.
			this.AddDataItem( new DataItem<string>( VAR.VarJ1939VendorId, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue, Unit = "dec" } );
			this.AddDataItem( new DataItem<string>( VAR.VarJ1939VendorIdHex, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue, Unit = "hex" } );
			this.AddDataItem( new DataItem<string>( VAR.VarJ1939ProductCode, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue, Unit = "dec" } );
			this.AddDataItem( new DataItem<string>( VAR.VarJ1939ProductCodeHex, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue, Unit = "hex" } );
			this.AddDataItem( new DataItem<string>( VAR.VarJ1939RevisionNumber, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue, Unit = "dec" } );
			this.AddDataItem( new DataItem<string>( VAR.VarJ1939RevisionNumberHex, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue, Unit = "hex" } );
			this.AddDataItem( new DataItem<string>( VAR.VarJ1939SerialNumber, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue, Unit = "dec" } );
			this.AddDataItem( new DataItem<string>( VAR.VarJ1939SerialNumberHex, "-/-", false ) { ResetOnlineValueOnDisconnect = true, ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue, ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue, Unit = "hex" } );

			// Registered after every data item it might inspect.
			this.AddDataItem( new DataItemOnlineValidation( VAR.VarConnectUpdownload, this ) );


			// Plain AddCmd calls use the base class's default flags. Configuration commands
			// further down pass true three times, and live commands pass false three times.
			this.AddCmd( new CanCmdString( this, 0x5008, 0, VAR.VarDeviceName ) );

			this.AddCmd( new CanCmdString( this, 0x5009, 0, VAR.VarHardwareRevision ) );

			this.AddCmd( new CanCmdString( this, 0x500A, 0, VAR.VarFirmwareRevision ) );

			// All four commands share 0x5018 and differ only in the second number, 1 to 4. Each
			// one writes its decimal and hex variables together.
			this.AddCmd( new CanCmdStringHEX( this, 0x5018, 1, VAR.VarJ1939VendorId, VAR.VarJ1939VendorIdHex ) );

			this.AddCmd( new CanCmdStringHEX( this, 0x5018, 2, VAR.VarJ1939ProductCode, VAR.VarJ1939ProductCodeHex ) );

			this.AddCmd( new CanCmdStringHEX( this, 0x5018, 3, VAR.VarJ1939RevisionNumber, VAR.VarJ1939RevisionNumberHex ) );

			this.AddCmd( new CanCmdStringHEX( this, 0x5018, 4, VAR.VarJ1939SerialNumber, VAR.VarJ1939SerialNumberHex ) );

			// The PGN setting is added with the same true flags as the other configuration
			// commands.
			this.AddCmd(new CanCmdTransmitPGN( this, 0x5800, 1, VAR.VarTransmitPGN), true, true, true);

			// One local is reused for each live command. Each reader takes the reference before
			// the next assignment, so reuse does not change the earlier reader.
			CanBaseCmd liveCmd = new CanCmdByte( this, 0x2000, 3, VAR.VarSignalQuality );
			this.AddCmd( liveCmd, false, false, false );
			// Signal quality, velocity and distance all share 0x2000, with second numbers 3, 2 and
			// 1. Each gets its own reader with the same 500 argument.
			this.AddCyclicDataReader( new CyclicCmdReader( this.DTMModule, liveCmd, 500 ) );

			liveCmd = new CanCmdShort( this, 0x2000, 2, VAR.VarVelocity );
			this.AddCmd( liveCmd, false, false, false );
			this.AddCyclicDataReader( new CyclicCmdReader( this.DTMModule, liveCmd, 500 ) );

			// The distance command takes an extra final argument, 1, that the byte and short
			// commands for the other live values do not take.
			CanCmdDistance cmdsDistance = new CanCmdDistance( this, 0x2000, 1, VAR.VarDistance, 1);
			this.AddCmd( cmdsDistance, false, false, false );
			this.AddCyclicDataReader( new CyclicCmdReader( this.DTMModule, cmdsDistance, 500 ) );

			// Fills the operating hours string that starts as "-/-".
			this.AddCmd( new CanCmdOperatingHours( this, 0x2001, 0, VAR.VarOperationHours ) );
            


			// Identification strings share 0x2010. Second numbers 1, 3, 4 and 5 map to
			// manufacturer, part number, family and serial, and no command here uses 2.
			this.AddCmd( new CanCmdString( this, 0x2010, 1, VAR.VarDeviceManufacturer ) );

			this.AddCmd( new CanCmdString( this, 0x2010, 3, VAR.VarDevicePartNumber ) );

			this.AddCmd( new CanCmdString( this, 0x2010, 4, VAR.VarDeviceFamily ) );

			this.AddCmd( new CanCmdString( this, 0x2010, 5, VAR.VarDeviceSerial ) );


			// Tags map to second numbers 6 (application), 7 (function) and 8 (location). This
			// differs from the order in which their items were added above.
			this.AddCmd( new CanCmdString( this, 0x2010, 6, VAR.VarApplicationTag ), true, true, true );

			this.AddCmd( new CanCmdString( this, 0x2010, 7, VAR.VarFunctionTag ), true, true, true );

			this.AddCmd( new CanCmdString( this, 0x2010, 8, VAR.VarLocationTag ), true, true, true );

			// Evaluation settings share 0x4000. Mode and filter values go through CanCmdByte, and
			// rate and suppression values through CanCmdUShort, so a value's item type and command
			// class must be changed together.
			this.AddCmd( new CanCmdByte( this, 0x4000, 1, VAR.VarMeasurementMode ), true, true, true );

			this.AddCmd( new CanCmdUShort( this, 0x4000, 2, VAR.VarMeasurementRate ), true, true, true );

			this.AddCmd( new CanCmdByte( this, 0x4000, 3, VAR.VarFilterMode ), true, true, true );

			this.AddCmd( new CanCmdByte( this, 0x4000, 4, VAR.VarFilterStrength ), true, true, true );

			this.AddCmd( new CanCmdUShort( this, 0x4000, 6, VAR.VarForegroundSuppression), true, true, true );

			this.AddCmd( new CanCmdUShort( this, 0x4000, 7, VAR.VarBackgroundSuppression ), true, true, true );

			this.AddCmd( new CanCmdUShort( this, 0x4000, 8, VAR.VarMinVelocitySuppression ), true, true, true );

			this.AddCmd( new CanCmdUShort( this, 0x4000, 9, VAR.VarMaxVelocitySuppression ), true, true, true );
			
			// LED configuration is the only setting under 0x4001.
			this.AddCmd( new CanCmdByte( this, 0x4001, 1, VAR.VarLEDConfiguration), true, true, true );

            // The echo array command fills VarEchoArray.
            CanCmdEchoArray echoArrayCmd = new CanCmdEchoArray(this, 0x4100, 31, (int)VAR.VarEchoArray);
			// Added with all flags false like the live commands. It is only polled through the
			// reader below.
			this.AddCmd( echoArrayCmd, false, false, false );

            // Add Cyclic Echo Sample Reader
            m_CyclicEchoArrayReader = new CyclicCmdReader(this.DTMModule, echoArrayCmd, 15);
            // Disabled before the handler is attached. Any EnabledChanged raised by this
            // assignment reaches no handler from this class, so the echo buttons keep their
            // default visibility until the first later toggle.
            m_CyclicEchoArrayReader.Enabled = false;
            m_CyclicEchoArrayReader.EnabledChanged += new EventHandler(CyclicEchoArrayReader_EnabledChanged);
            // Added to the base class's cyclic readers while still disabled. The field keeps a
            // reference so the internal property can switch it later.
            this.AddCyclicDataReader(m_CyclicEchoArrayReader);
            

			// The root's name matches the configuration function's PrintVariable, which ties this
			// tree to that function's printout.
			PrintRootMenu printRoot = new PrintRootMenu( this.Tracer, VAR.ControlParameter.ToString( ) );
			// menu and submenu are reassigned for each section. Each node is attached to its
			// parent before the variable is reused.
			PrintMenu menu = null;
			PrintMenu submenu = null;
			this.AddPrintMenu( printRoot );

			menu = new PrintMenu( this.Tracer, VAR.DisplaySensorInformation.ToString( ) );
			printRoot.AddSubNode( menu );
			submenu = new PrintMenu( this.Tracer, VAR.LabelGeneralInformation.ToString( ) );
			menu.AddSubNode( submenu );
			// Device-read values are printed from the ONLINE dataset. The tags below use the other
			// overload, which takes no dataset argument.
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDeviceManufacturer.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDeviceName.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDeviceFamily.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDevicePartNumber.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDeviceSerial.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarFunctionTag.ToString( ), "", false, null, "" ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarLocationTag.ToString( ), "", false, null, "" ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarApplicationTag.ToString( ), "", false, null, "" ) );

			submenu = new PrintMenu( this.Tracer, VAR.LabelDetailInformation.ToString( ) );
			menu.AddSubNode( submenu );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarHardwareRevision.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarFirmwareRevision.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			// Manufacturer appears in both the general and the detail section, so it prints twice.
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDeviceManufacturer.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarProductDetails.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarOperationHours.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );

			menu = new PrintMenu( this.Tracer, VAR.DisplayInformationJ1939.ToString( ) );
			printRoot.AddSubNode( menu );
			submenu = new PrintMenu( this.Tracer, VAR.LabelJ1939Identification.ToString( ) );
			menu.AddSubNode( submenu );
			// Lists every decimal and hex pair filled by the 0x5018 commands, in the same order as
			// their second numbers.
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarJ1939VendorId.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarJ1939VendorIdHex.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarJ1939ProductCode.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarJ1939ProductCodeHex.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarJ1939RevisionNumber.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarJ1939RevisionNumberHex.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarJ1939SerialNumber.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarJ1939SerialNumberHex.ToString( ), CWBaseDefinitions.DATASET.ONLINE, "", false, null ) );
			
			submenu = new PrintMenu( this.Tracer, VAR.LabelJ1939CommunicationParameter.ToString( ) );
			menu.AddSubNode( submenu );
			// The node identity number prints from the OFFLINE dataset, because it is a stored
			// setting and no command here reads it from the device.
			submenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarNodeIdentityNumber.ToString( ), CWBaseDefinitions.DATASET.OFFLINE, "", false, null ) );


			menu = new PrintMenu( this.Tracer, VAR.DisplayInformationAbout.ToString( ) );
			printRoot.AddSubNode( menu );
			// The About section prints the group, version and build date items seeded from
			// constants and the descriptor.
			menu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDeviceGroup.ToString( ), "", false, null, "" ) );
			menu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDtmVersion.ToString( ), "", false, null, "" ) );
			menu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarDtmBuildDate.ToString( ), "", false, null, "" ) );

			// Added as a heading with no child nodes.
			printRoot.AddSubNode( new PrintMenu( this.Tracer, VAR.LabelConfiguration.ToString( ) ) );


			// Sensor Configuration
			PrintMenu sensorConfigurationMenu = new PrintMenu( this.Tracer, VAR.LabelSensorConfiguration.ToString( ) );
			// Parent for the PGN, evaluation and configuration subsections that follow.
			printRoot.AddSubNode( sensorConfigurationMenu );

			// Configure transmit PGN
			PrintMenu transmitPgnMenu = new PrintMenu( this.Tracer, VAR.DisplaySensorConfigurationJ1938PGN.ToString( ) );
			sensorConfigurationMenu.AddSubNode( transmitPgnMenu );
			// Configuration entries pass true as the fourth argument, where the identification
			// entries pass false.
			transmitPgnMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarTransmitPGN.ToString( ), "", true, null, "" ) );




			// Configure evaluation
			PrintMenu evaluationMenu = new PrintMenu( this.Tracer, VAR.DisplaySensorConfigurationEvaluation.ToString( ) );
			sensorConfigurationMenu.AddSubNode( evaluationMenu );
			evaluationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarMeasurementMode.ToString( ), "", true, null, "" ) );
			evaluationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarFilterMode.ToString( ), "", true, null, "" ) );
			evaluationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarFilterStrength.ToString( ), "", true, null, "" ) );
			evaluationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarForegroundSuppression.ToString( ), "", true, null, "" ) );
			evaluationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarBackgroundSuppression.ToString( ), "", true, null, "" ) );
			evaluationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarMinVelocitySuppression.ToString( ), "", true, null, "" ) );
			evaluationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarMaxVelocitySuppression.ToString( ), "", true, null, "" ) );
			// The rate prints last, although its command is second under 0x4000. Print order here
			// does not follow command numbering.
			evaluationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarMeasurementRate.ToString( ), "", true, null, "" ) );

			// Configure configuration
			PrintMenu configurationMenu = new PrintMenu( this.Tracer, VAR.DisplaySensorConfigurationConfiguration.ToString( ) );
			sensorConfigurationMenu.AddSubNode( configurationMenu );
			// The LED setting is the only entry in this subsection.
			configurationMenu.AddSubNode( new PrintVariable( this.Tracer, VAR.VarLEDConfiguration.ToString( ), "", false, null, "" ) );

			Tracer.TraceOut( );
		}

        /// <summary>
        /// Keeps exactly one echo button visible. With the reader enabled, Stop shows and Start
        /// hides. With it disabled, the reverse. Both items must already exist, which
        /// OnInitializeDataset ensures before attaching this handler.
        /// </summary>
        private void CyclicEchoArrayReader_EnabledChanged(object sender, EventArgs e)
        {
            this.GetDataItem(VAR.ButtonEchoSampleStop).IsVisible = this.m_CyclicEchoArrayReader.Enabled;
            this.GetDataItem(VAR.ButtonEchoSampleStart).IsVisible = !this.m_CyclicEchoArrayReader.Enabled;
        }
		#endregion

	}
}
