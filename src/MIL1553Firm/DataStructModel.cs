/*
 * Sequential-layout structs passed by reference to the M1553BSP calls, so field order and types
 * fix the memory layout the card library reads and writes. Flag fields are shorts holding 1 to
 * enable and 0 to disable.
 */
using System.Runtime.InteropServices;

namespace TELSALIA.Detector.TC.Sys.DataStructModel
{
    //板卡参数信息
    [StructLayout(LayoutKind.Sequential)]
    public struct ST_DEVPARST
    {
        public byte CardId;
        public byte ChanNum;
        public ushort Version;
    }

    //板卡总线信息
    [StructLayout(LayoutKind.Sequential)]
    public struct ST_DEVBUSST
    {
        public byte BusNo;
        public byte SlotNo;
    }

    //中断屏蔽寄存器，1-使能;0-禁止
    [StructLayout(LayoutKind.Sequential)]
    public struct INTERRUPT_MASK_REGISTER_STRUCT
    {
        public short EndOfMsg;
        public short EndOfList;
        public short MsgError;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RTC_CFG_STRUCT
    {
        /// <summary>
        /// Setting 0 stops the bus clock; in the tests, time tags and the clock reading then stay
        /// where they were.
        /// </summary>
        public short Enable;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RETRY_CASE_STRUCT
    {
        /// <summary>
        /// Each flag picks a failure kind that makes the BC retry a message; the retry count and
        /// the bus for each attempt are set by separate calls.
        /// </summary>
        public short NoResponse;
        public short MsgError;
        public short StatusSet;
    }

    //重试总线：0-原总线;1-另一总线
    [StructLayout(LayoutKind.Sequential)]
    public struct RETRY_CHANNEL_SEL_STRUCT
    {
        public short FirstRetry;
        public short SecondRetry;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct STOP_ON_ERR_STRUCT
    {
        public short MsgError;
        public short StatusSet;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct STATUS_SET_STRUCT
    {
        /// <summary>
        /// Each flag picks a status word bit that the BC reports as status set in the block status
        /// when an RT returns it.
        /// </summary>
        public short ServiceRequest;
        public short Busy;
        public short SubsystemFlag;
        public short TerminalFlag;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RT_STATUS_WORD_STRUCT
    {
        /// <summary>
        /// Flags the RT puts into its own status word. In the tests, ServiceRequest and Busy show
        /// up as 0x0100 and 0x0008, their MIL-STD-1553 bit positions.
        /// </summary>
        public short ServiceRequest;
        public short Busy;
        public short SubsystemFlag;
        public short TerminalFlag;
    }

    //BC发送消息：Control bit0-B总线，bit1-RT到RT；GapTime单位微秒
    [StructLayout(LayoutKind.Sequential)]
    public struct SMSG_STRUCT
    {
        public ushort Control;
        public ushort CmdWord1;
        /// <summary>
        /// Read only for RT-to-RT messages, where it holds the transmit command for the sending RT.
        /// </summary>
        public ushort CmdWord2;
        public ushort GapTime;
    }

    //接收消息
    [StructLayout(LayoutKind.Sequential)]
    public struct RMSG_STRUCT
    {
        public uint TimeTag;
        public ushort BlockStatus;
        public ushort CmdWord1;
        public ushort CmdWord2;
        public ushort StatusWord1;
        public ushort StatusWord2;
        /// <summary>
        /// Number of valid entries at the start of Data; the rest of the 32-word array is not part
        /// of the message.
        /// </summary>
        public ushort WordCnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public ushort[] Data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RT_TX_MODE_STRUCT
    {
        /// <summary>
        /// 1 stops the RT from answering on that bus, so a message sent there gets no response.
        /// </summary>
        public short InhibitA;
        public short InhibitB;
    }

    //Table[RTAddr * 2 + T/R]，子地址位置1为非法命令
    [StructLayout(LayoutKind.Sequential)]
    public struct RT_Illegal_CMD_TABLE_STRUCT
    {
        /// <summary>
        /// 64 entries cover RT addresses 0 to 31 with one receive and one transmit entry each, and
        /// each 32-bit mask holds one bit per subaddress.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] Table;
    }

    //Table[RTAddr * 2 + T/R]，子地址位置1为记录
    [StructLayout(LayoutKind.Sequential)]
    public struct MT_CMD_FILTER_TABLE_STRUCT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] Table;
    }
}
