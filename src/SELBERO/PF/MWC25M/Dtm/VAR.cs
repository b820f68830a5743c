namespace SELBERO.PF.MWC25M.Dtm
{
    /// <summary>
    /// Represents constants for the enumerator VAR. Each defines an integer.
    /// </summary>
    internal enum VAR
    {
        // Constant with value 1
        Invalid = 1,
        // Constant with value 2
        ControlParameter = 2,
        // Constant with value 3
        VarRangeMax = 3,
        // Constant with value 4
        VarHelpFile = 4,
        // Constant with value 5
        VarWriteValue = 5,

        // Constant with value 6
        VarValidateVariable = 6,

        // Constant with value 7
        VarLastValidationFailVariable = 7,
        // Constant with value 8
        VarAutoAmplitudeOffset = 8,
        // Constant with value 9
        VarAutoDistanceOffset = 9,
        // Constant with value 10
        VarDeviceName = 10,
        // Constant with value 11
        VarDevicePicture = 11,
        // Constant with value 12
        LabelDeviceDescription = 12,
        // Constant with value 13
        VarNodeIdentityNumber = 13,
        // Constant with value 14
        VarNodeAddress = 14,
        // Constant with value 15
        ButtonCancel = 15,
        // Constant with value 16
        ButtonContextHelp = 16,
        // Constant with value 17
        LabelConfiguration = 17,
        // Constant with value 18
        DisplaySensorInformation = 18,
        // Constant with value 19
        LabelGeneralInformation = 19,
        // Constant with value 20
        LabelDetailInformation = 20,
        // Constant with value 21
        VarDeviceFamily = 21,
        // Constant with value 22
        VarDeviceManufacturer = 22,
        // Constant with value 23
        VarDevicePartNumber = 23,
        // Constant with value 24
        VarDeviceSerial = 24,
        // Constant with value 25
        VarApplicationTag = 25,
        // Constant with value 26
        VarLocationTag = 26,
        // Constant with value 27
        VarFunctionTag = 27,
        // Constant with value 28
        VarOperationHours = 28,
        // Constant with value 29
        LabelSensorConfiguration = 29,
        // Constant with value 30
        DisplaySensorConfigurationJ1938PGN = 30,
        // Constant with value 31
        VarTransmitPGN = 31,
        // Constant with value 32
        DisplaySensorConfigurationEvaluation = 32,
        // Constant with value 33
        VarMeasurementMode = 33,
        // Constant with value 34
        VarFilterMode = 34,
        // Constant with value 35
        VarFilterStrength = 35,
        // Constant with value 36
        VarForegroundSuppression = 36,
        // Constant with value 37
        VarBackgroundSuppression = 37,
        // Constant with value 38
        VarMinVelocitySuppression = 38,
        // Constant with value 39
        VarMaxVelocitySuppression = 39,
        // Constant with value 40
        VarMeasurementRate = 40,
        // Constant with value 41
        DisplaySensorConfigurationConfiguration = 41,
        // Constant with value 42
        VarLEDConfiguration = 42,
        // Constant with value 43
        DisplaySensorAnalysis = 43,
        // Constant with value 44
        LabelSensorAnalysis = 44,
        // Constant with value 45
        LabelManualAdjustment = 45,
        // Constant with value 46
        VarEchoArray = 46,
        // Constant with value 47
        LabelSelectedEchoInfo = 47,
        // Constant with value 48
        VarSelectedEchoIndex = 48,
        // Constant with value 49
        VarSelectedEchoDistance = 49,
        // Constant with value 50
        VarSelectedEchoFrequency = 50,
        // Constant with value 51
        VarSelectedEchoAmpltude = 51,
        // Constant with value 52
        LabelSampleCount = 52,
        // Constant with value 53
        LabelEchoDistance = 53,
        // Constant with value 54
        LabelAmplitude = 54,
        // Constant with value 55
        ButtonZoomEchoDiagram = 55,
        // Constant with value 56
        ButtonClearEchoDiagram = 56,
        // Constant with value 57
        PopupMenuMergeAreas = 57,
        // Constant with value 58
        VarEchoSampleMode = 58,
        // Constant with value 59
        VarEchoDisplayMode = 59,
        // Constant with value 60
        ButtonEchoSampleStart = 60,
        // Constant with value 61
        ButtonEchoSampleStop = 61,
        // Constant with value 62
        ButtonEchoLoadFile = 62,
        // Constant with value 63
        ButtonEchoSaveFile = 63,
        // Constant with value 64
        VarDistanceTextSimple = 64,
        // Constant with value 65
        VarDistanceText = 65,
        // Constant with value 66
        VarDistance = 66,
        // Constant with value 67
        VarVelocity = 67,
        // Constant with value 68
        VarSignalQuality = 68,
        // Constant with value 69
        DisplaySensorObservationTrend = 69,
        // Constant with value 70
        LabelSensorObservationTrend = 70,
        // Constant with value 71
        LabelLoggingActive = 71,
        // Constant with value 72
        ButtonLogSettings = 72,
        // Constant with value 73
        ButtonLogStart = 73,
        // Constant with value 74
        ButtonLogStop = 74,
        // Constant with value 75
        VarTrendCycleTime = 75,
        // Constant with value 76
        VarTrendFollowMode = 76,
        // Constant with value 77
        VarTrendData = 77,
        // Constant with value 78
        VarTrendDataLoad = 78,
        // Constant with value 79
        ButtonTrendSave = 79,
        // Constant with value 80
        ButtonTrendOpen = 80,
        // Constant with value 81
        ButtonTrendDelete = 81,
        // Constant with value 82
        VarTrendDISTANCE = 82,
        // Constant with value 83
        VarTrendVelocity = 83,
        // Constant with value 84
        VarTrendSignalQuality = 84,
        // Constant with value 85
        VarTrendMax = 85,
        // Constant with value 86
        DisplayLogSettings = 86,
        // Constant with value 87
        LabelNoEcho = 87,
        // Constant with value 88
        LabelOutOfRangeLow = 88,
        // Constant with value 89
        LabelOutOfRangeHigh = 89,
        // Constant with value 90
        VarLogActive = 90,
        // Constant with value 91
        VarLogFilename = 91,
        // Constant with value 92
        VarLogMode = 92,
        // Constant with value 93
        VarLogDateMode = 93,
        // Constant with value 94
        VarLogTimeInterval = 94,
        // Constant with value 95
        VarLogBefore = 95,
        // Constant with value 96
        VarLogAfter = 96,
        // Constant with value 97
        VarLogToleranceMode = 97,
        // Constant with value 98
        VarLogToleranceValue = 98,
        // Constant with value 99
        VarLogToleranceUnit = 99,
        // Constant with value 100
        VarLogLimitMode = 100,
        // Constant with value 101
        VarLogLimitValue = 101,
        // Constant with value 102
        VarLogLimitTrigger = 102,
        // Constant with value 103
        VarLogOutput1 = 103,
        // Constant with value 104
        VarLogOutput2 = 104,
        // Constant with value 105
        ButtonLogOK = 105,
        // Constant with value 106
        ButtonLogCancel = 106,
        // Constant with value 107
        DisplaySensorService = 107,
        // Constant with value 108
        ButtonRestoreFactorySettings = 108,
        // Constant with value 109
        ButtonProductWebSite = 109,
        // Constant with value 110
        DisplayInformation = 110,
        // Constant with value 111
        VarHardwareRevision = 111,
        // Constant with value 112
        VarFirmwareRevision = 112,
        // Constant with value 113
        LabelProductDetails = 113,
        // Constant with value 114
        VarProductDetails = 114,
        // Constant with value 115
        DisplayInformationJ1939 = 115,
        // Constant with value 116
        LabelJ1939Identification = 116,
        // Constant with value 117
        VarJ1939VendorId = 117,
        // Constant with value 118
        VarJ1939VendorIdHex = 118,
        // Constant with value 119
        VarJ1939ProductCode = 119,
        // Constant with value 120
        VarJ1939ProductCodeHex = 120,
        // Constant with value 121
        VarJ1939RevisionNumber = 121,
        // Constant with value 122
        VarJ1939RevisionNumberHex = 122,
        // Constant with value 123
        VarJ1939SerialNumber = 123,
        // Constant with value 124
        VarJ1939SerialNumberHex = 124,
        // Constant with value 125
        LabelJ1939CommunicationParameter = 125,
        // Constant with value 126
        DisplayInformationAbout = 126,
        // Constant with value 127
        LabelAbout = 127,
        // Constant with value 128
        LabelDisplayInformation = 128,
        // Constant with value 129
        VarDeviceGroup = 129,
        // Constant with value 130
        VarDtmVersion = 130,
        // Constant with value 131
        VarDtmBuildDate = 131,
        // Constant with value 132
        ButtonSaveData = 132,
        // Constant with value 133
        ButtonLoadData = 133,
        // Constant with value 134
        ButtonPrint = 134,
        // Constant with value 135
        ButtonHelp = 135,
        // Constant with value 136
        DisplayOnlineView = 136,
        // Constant with value 137
        DisplayConnectUpDownload = 137,
        // Constant with value 138
        VarConnectUpdownload = 138,
        // Constant with value 139
        ButtonConnectDownload = 139,
        // Constant with value 140
        ButtonConnectUpload = 140,
        // Constant with value 141
        LabelConnectUpDownload = 141,
        // Constant with value 142
        LabelHelp = 142,
        // Constant with value 143
        MsgCommunicatonDeviceNotFound = 143,
        // Constant with value 144
        MsgNoCommunicatonDeviceAvailable = 144,
        // Constant with value 145
        MsgOpenPortError = 145,
        // Constant with value 146
        MsgResetDtmToDefaults = 146,
        // Constant with value 147
        MsgLogStartError = 147,
        // Constant with value 148
        MsgLogFileExists = 148,
        // Constant with value 149
        MsgLogWriteError = 149,
        // Constant with value 150
        MsgDataFileLoadErrorNoTrendInformation = 150,
        // Constant with value 151
        MsgClearAllSuppressionAreas = 151,
        // Constant with value 152
        MsgClearSuppressionArea = 152,
        // Constant with value 153
        MsgOverrideSuppressionAreas = 153,
        // Constant with value 154
        MsgDataFileLoadErrorNoEchoInformation = 154,
        // Constant with value 155
        MsgRestoreFactorySettings = 155,
        // Constant with value 156
        MsgRestoreFactorySettingsSucceeded = 156,
        // Constant with value 157
        MsgRestoreDTMFactorySettings = 157,
        // Constant with value 158
        MsgRestoreFactorySettingsFail = 158
    };
}
