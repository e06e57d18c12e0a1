/*
 * Declares the detector event delegate, a fixed-layout struct matching the Windows
 * DEV_BROADCAST_PORT header, and enums for job targets, host command codes and tool actions.
 * HostcmdEnum assigns every code explicitly, with gaps between them. ToolAction numbers itself
 * implicitly from 0, then jumps to 30. ToolQuery reuses selected ToolAction values through int
 * casts, so the two enums cannot drift apart.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using S3GLib;
using System.Timers;
using System.Text.RegularExpressions;


namespace S3GLib
{
    /// <summary>
    /// Handlers receive the sender and a USBUartDetectorEventArgs whose Cancel flag they can read
    /// or set.
    /// </summary>
    public delegate void DriveDetectorEventHandler(Object sender, USBUartDetectorEventArgs e);


    /// <summary>
    /// Explicit offsets pin the layout for native interop: three uints at bytes 0, 4 and 8, then
    /// the port name starting at byte 12.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct DEV_BROADCAST_PORT
    {
        [FieldOffset(0)]
        public uint dbcv_size;
        [FieldOffset(4)]
        public uint dbcv_devicetype;
        [FieldOffset(8)]
        public uint dbcv_reserved;
        /// <summary>
        /// Only the first name character is declared here; in the Windows structure the
        /// variable-length name continues past this field.
        /// </summary>
        [FieldOffset(12)]
        public char dbcp_name;
    }
    /// <summary>
    /// Target of a job; NONE is 0, so it is the value of an unassigned JobTarget field.
    /// </summary>
    public enum JobTarget
    {
        NONE,
        SIMULATOR,
        MACHINE,
        REMOTE_FILE,
        FILE
    }

    /// <summary>
    /// Codes fall into two ranges, 0x00 to 0x1B and 0x83 to 0x9E, with unused values between them,
    /// such as 0x04 to 0x06, 0x09, 0x13 and 0x1A.
    /// </summary>
    public enum HostcmdEnum
    {
        GetVersion = 0x00,		// 0
        Init = 0x01,		// 1
        BufferSize = 0x02,		// 2
        ClearBuffer = 0x03,		// 3
        Abort = 0x07,	   		// 7
        Pause = 0x08,	   		// 8
        ToolQuery = 0x0A,	   	// 10
        IsFinished = 0x0B, 		// 11
        ReadEEPRom = 0x0C, 		// 12
        WriteEEPRom = 0x0D,		// 13
        // Capture commands
        CapturetoFile = 0x0E,		// 14
        EndCapturetoFile = 0x0F,   	// 15
        PlayBackCapture = 0x10,		// 16
        Reset = 0x11,			// 17
        GetNextFilename = 0x12,		// 18

        GetBuildName = 0x14, 		// 20
        GetCurrent = 0x15, 		// 21
        /// <summary>
        /// The codes from Stop through GetAdvancedVersion have no decimal note: 0x16 is 22, 0x17 is
        /// 23, 0x18 is 24, 0x19 is 25 and 0x1B is 27.
        /// </summary>
        Stop = 0x16,
        GetBoardStatus = 0x17,
        GetBuildStatistics = 0x18,
        GetComStatistics = 0x19,
        GetAdvancedVersion = 0x1B,
        // Movement commands
        FindAxesMin = 0x83,		// 131
        FindAxesMax = 0x84,		// 132
        Delay = 0x85,		// 133
        ChangeTool = 0x86,		// 134
        WaitToolReady = 0x87,		// 135
        ToolAction = 0x88,		// 136
        EnableAxes = 0x89,		// 137
        QueuePoint = 0x8b,		// 139
        SetPosition = 0x8c,		// 140
        WaitPlatformReady = 0x8d,		// 141
        QueuePointNew = 0x8e,			// 142
        StoreHomePosition = 0x8f,		// 143
        RecallHomePosition = 0x90,		// 144
        SetPOTValue = 0x91,				// 145
        SetRGBLED = 0x92,				// 146
        SetBeep = 0x93,					// 147
        WaitButton = 0x94,				// 148
        DisplayMessage = 0x95,			// 149
        SetPercentage = 0x96,			// 150
        QueueSong = 0x97,				// 151
        ResetFactory = 0x98,			// 152
        /// <summary>
        /// 0x99 is 153 and 0x9a is 154; the codes after them run up to 0x9e, which is 158.
        /// </summary>
        BuildStart = 0x99,
        BuildEnd = 0x9a,
        QueuePointAccel = 0x9b,
        SET_ACCELERATION_TOGGLE = 0x9c,
        X3GVersion = 0x9d,
        PAUSE_AT_ZPOS = 0x9e
    };

    /// <summary>
    /// Implicit numbering from VERSION = 0 matches each trailing comment through TOGGLE_ABP = 27.
    /// </summary>
    public enum ToolAction
    {
        VERSION, 		//0     
        INIT,			//1
        GET_TEMP,   	//2               
        SET_TEMP,   	//3	               	
        SET_MOTOR_1_PWM,   //4         	
        SET_MOTOR_2_PWM,   //5         	
        SET_MOTOR_1_RPM,   //6         	
        SET_MOTOR_2_RPM,   //7		     	
        SET_MOTOR_1_DIR,	//8                 
        SET_MOTOR_2_DIR,    //9		
        TOGGLE_MOTOR_1,	//10		
        TOGGLE_MOTOR_2,    //11              	
        TOGGLE_FAN,   	//12                 
        TOGGLE_VALVE,		//13
        SET_SERVO_1_POS,	//14
        SET_SERVO_2_POS,          //15
        FILAMENT_STATUS,	//16
        GET_MOTOR_1_RPM,	//17
        GET_MOTOR_2_RPM,		//18
        GET_MOTOR_1_PWM,		//19
        GET_MOTOR_2_PWM,		//20
        SELECT_TOOL,		//21               		
        IS_TOOL_READY,		//22
        PAUSE,	//23
        ABORT,  //24               		
        READ_FROM_EEPROM,  //25			
        WRITE_TO_EEPROM,   //26			
        TOGGLE_ABP,		//27
        /// <summary>
        /// The explicit 30 leaves 28 and 29 unassigned; the members after it take 31 through 37 in
        /// order.
        /// </summary>
        GET_PLATFORM_TEMP = 30, //30		
        SET_PLATFORM_TEMP, //31
        GET_SP,        // 32
        GET_PLATFORM_SP,   //33
        GET_BUILD_NAME,    //34
        IS_PLATFORM_READY, //35
        GET_TOOL_STATUS,   //36
        GET_PID_STATE //37
    }

    /// <summary>
    /// Each member copies a ToolAction value through an int cast; for example, GetHBTemp is 30 and
    /// GetPIDState is 37.
    /// </summary>
    public enum ToolQuery
    {
        GetVerstion = (int)ToolAction.VERSION,
        GetTemp = (int)ToolAction.GET_TEMP,
        /// <summary>
        /// GetMotorSpeed takes motor 1's RPM action, 17; no member maps to GET_MOTOR_2_RPM.
        /// </summary>
        GetMotorSpeed = (int)ToolAction.GET_MOTOR_1_RPM,
        IsToolReady = (int)ToolAction.IS_TOOL_READY,
        ReadEEPRom = (int)ToolAction.READ_FROM_EEPROM,
        WriteEEPRom = (int)ToolAction.WRITE_TO_EEPROM,
        GetHBTemp = (int)ToolAction.GET_PLATFORM_TEMP,
        GetToolTargetTemp = (int)ToolAction.GET_SP,
        GetHBTargetTemp = (int)ToolAction.GET_PLATFORM_SP,
        IsHBReady = (int)ToolAction.IS_PLATFORM_READY,
        GetToolStatus = (int)ToolAction.GET_TOOL_STATUS,
        GetPIDState = (int)ToolAction.GET_PID_STATE
    }

}
