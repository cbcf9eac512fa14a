/*
 * Gives managed code access to a native MIL1553B.dll library. Each entry point is declared once as
 * a static P/Invoke binding and then wrapped in an instance method that forwards to it. The caller
 * gets a device handle from M1553BSP_Open and passes that same handle to every other wrapper. The
 * class itself keeps no state, so the handle and any event handle live with the caller. Every
 * wrapper other than Open skips the native call when the handle is zero. Every wrapper catches any
 * exception: value-returning wrappers then return 0, and void wrappers simply return.
 */
using System;
using System.Runtime.InteropServices;
using TELSALIA.Detector.TC.Sys.DataStructModel;

namespace M1553BSP
{
    public class M1553BSPAPI
    {
        #region 外部函数
        #region 公共函数

        /// <summary>
        /// The native side writes the new handle through the ref pointer into the caller's
        /// variable. Every other binding takes that handle by value.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_Open(ref IntPtr hDevice, byte CardId);

        //关闭201UI_Internal卡
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_Close(IntPtr hDevice);

        //设备软件复位
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_Reset(IntPtr hDevice);

        /// <summary>
        /// The ref struct goes to native code as a pointer, so the library fills the caller's
        /// ST_DEVPARST in place. The same holds for the bus-info call below.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_GetDevParInfo(IntPtr hDevice, ref ST_DEVPARST stParInfo);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_GetDevBusInfo(IntPtr hDevice, ref ST_DEVBUSST stBusInfo);

        /// <summary>
        /// The event handle comes back through the ref IntPtr. The caller then passes it by value
        /// to M1553_WaitIntEvt and M1553_CloseIntEvt.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_CreateIntEvt(IntPtr hDevice, ref IntPtr phEvt);

        /// <summary>
        /// This returns an unsigned 32-bit value, unlike the int results of the bindings around it,
        /// so its wrapper also returns UInt32.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint M1553_WaitIntEvt(IntPtr hDevice, IntPtr phEvt);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_CloseIntEvt(IntPtr hDevice, IntPtr phEvt);

        /*
         功能描述：设置接口的时标记录功能。
         参数功能：
         IntPtr hDevice ：设备句柄（输入）
         byte ChanNo：通道号（输入）
         short  Enable ：使能控制，1-加时标（微秒级）功能;0-不加时标（微秒级）功能
         */
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_AddTimeTag(IntPtr hDevice, byte ChanNo, short Enable);


        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_SetResponseTimeout(IntPtr hDevice, byte ChanNo, ushort TimeOut);


        /// <summary>
        /// This binding returns void, so its wrapper has no result to hand back. A failure surfaces
        /// only as an exception, and the wrapper swallows it.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void M1553_SetIntMaskReg(IntPtr hDevice, byte ChanNo, ref INTERRUPT_MASK_REGISTER_STRUCT IntReg);

        /// <summary>
        /// The managed wrapper further down has this same name but takes an IntPtr. C# tells the
        /// two apart by the ref RTC_CFG_STRUCT argument.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_RTC_Cfg(IntPtr hDevice, byte ChanNo, ref RTC_CFG_STRUCT pRTCCfg);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_Set_RTC_Resolution(IntPtr hDevice, byte ChanNo, byte Resolution);

        /// <summary>
        /// The time comes back as a signed 64-bit value. The setter below takes the same Int64
        /// type, so a value read here can be written back unchanged.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int64 M1553_Get_RTC_Time(IntPtr hDevice, byte ChanNo);


        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void M1553_Set_RTC_Time(IntPtr hDevice, byte ChanNo, Int64 Time);

        /// <summary>
        /// ModeSel is passed through as a raw byte, and the wrapper does no range checking on it.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int M1553_WorkMode(IntPtr hDevice, byte ChanNo, byte ModeSel);

        #endregion

        #region BC函数
        /// <summary>
        /// The BC bindings all take the device handle plus a channel number btCh, which is passed
        /// through as given.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_Init(IntPtr hDevice, byte btCh);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_Retry(IntPtr hDevice, byte btCh, short Enable);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void BC_SetRetryNum(IntPtr hDevice, byte btCh, byte Num);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_SetRetryCase(IntPtr hDevice, byte btCh, ref RETRY_CASE_STRUCT Retry);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_RetryChanSel(IntPtr hDevice, byte btCh, ref RETRY_CHANNEL_SEL_STRUCT ChanSel);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_StopOnError(IntPtr hDevice, byte btCh, ref STOP_ON_ERR_STRUCT Err);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_OnStatusSet(IntPtr hDevice, byte btCh, ref STATUS_SET_STRUCT Status);

        /// <summary>
        /// MsgId is a 16-bit index that links this message to BC_AddEndOfListFlag, BC_MsgRunCtl,
        /// BC_GetMsgInfo and BC_WriteDataBlock for the same message.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_WriteMsg(IntPtr hDevice, byte btCh, ushort MsgId, ref SMSG_STRUCT Msg);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_AddEndOfListFlag(IntPtr hDevice, byte btCh, ushort MsgId);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_MsgRunCtl(IntPtr hDevice, byte btCh, ushort MsgId, short Run);

        /// <summary>
        /// This shares the SMSG_STRUCT type with BC_WriteMsg, so a message written there can be
        /// read back into the same struct type. It returns uint rather than int.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint BC_GetMsgInfo(IntPtr hDevice, byte btCh, ushort MsgId, ref SMSG_STRUCT Msg);

        /// <summary>
        /// The ushort[] is marshalled as a pointer to its first element. The array length is not
        /// passed; only WordCnt tells the native side how many words to take.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_WriteDataBlock(IntPtr hDevice, byte btCh, ushort MsgId, byte WordCnt, ushort[] DataBuf);

        /*
         * 启动BC传输链表
         * */
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_Start(IntPtr hDevice, byte btCh);

        /*
         * 停止BC传输链表
         * */
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void BC_Stop(IntPtr hDevice, byte btCh);

        /// <summary>
        /// The message id comes back through the ref ushort, because the native function returns
        /// void.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void BC_GetLastMsgId(IntPtr hDevice, byte btCh, ref ushort MsgId);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_IsMSGOver(IntPtr hDevice, byte btCh);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort BC_GetMsgNum_Newly(IntPtr hDevice, byte btCh);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint BC_GetMsgCnt_Total(IntPtr hDevice, byte btCh);

        /// <summary>
        /// Both the message id and the RMSG_STRUCT are written through ref pointers. The read
        /// functions below share this shape.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void BC_ReadNextMsg(IntPtr hDevice, byte btCh, ref ushort MsgId, ref RMSG_STRUCT Msg);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void BC_ReadLastMsg(IntPtr hDevice, byte btCh, ref ushort MsgId, ref RMSG_STRUCT Msg);

        /// <summary>
        /// This is the same shape as the read calls above, but it returns an int result as well as
        /// filling MsgId and Msg.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_GetMsg_Refresh(IntPtr hDevice, byte btCh, ref ushort MsgId, ref RMSG_STRUCT Msg);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BC_IsRunning(IntPtr hDevice, byte btCh);
        #endregion

        #region RT函数
        /// <summary>
        /// The RT bindings use the same handle and channel pair as BC. Several of them add an
        /// RTAddr or SubAddr byte, which is passed through unchecked.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_Init(IntPtr hDevice, byte btCh);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RT_TxMode(IntPtr hDevice, byte btCh, byte btLocalAddr, ref RT_TX_MODE_STRUCT TxMode);

        /// <summary>
        /// RTEnable is a UInt32 passed by value. The wrapper forwards it without interpreting it.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_Select(IntPtr hDevice, byte btCh, UInt32 RTEnable);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RT_ClearTTagOnSync(IntPtr hDevice, byte btCh, short Enable);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RT_LoadTTagOnSync(IntPtr hDevice, byte btCh, short Enable);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_Status_Set(IntPtr hDevice, byte btCh, byte RTAddr, ref RT_STATUS_WORD_STRUCT StatusWord);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_IllegalCmd(IntPtr hDevice, byte btCh, short Enable);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_RevIllegalData(IntPtr hDevice, byte btCh, short Enable);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_SetIllegalCmdTable(IntPtr hDevice, byte btCh, ref RT_Illegal_CMD_TABLE_STRUCT CmdTable);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RT_SetVectorWord(IntPtr hDevice, byte btCh, byte RTAddr, ushort VectorWord);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RT_GetVectorWord(IntPtr hDevice, byte btCh, byte RTAddr, ref ushort VectorWord);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RT_SetBITWord(IntPtr hDevice, byte btCh, byte RTAddr, ushort BITWord);

        /// <summary>
        /// The Msg array is marshalled as a pointer to its first element. Only MsgLen, not the
        /// array length, is given to the native side.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_SendMSG(IntPtr hDevice, byte btCh, byte RTAddr, byte SubAddr, ushort MsgLen, ushort[] Msg);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort RT_GetMsgNum_Rx_Newly(IntPtr hDevice, byte btCh);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort RT_GetMsgNum_Tx_Newly(IntPtr hDevice, byte btCh);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_ReadMSG_Rx(IntPtr hDevice, byte btCh, ref RMSG_STRUCT Msg);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RT_ReadMSG_Tx(IntPtr hDevice, byte btCh, ref RMSG_STRUCT Msg);

        /// <summary>
        /// Both WordCnt and DataBuf are passed by address. The native code therefore writes through
        /// a pointer to the caller's single ushort variable, and can write a count back into
        /// WordCnt.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RT_Get_Newly_RData(IntPtr hDevice, byte btCh, byte RTAddr, byte SubAddr, ref byte WordCnt, ref ushort DataBuf);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint RT_Get_Delta_Time(IntPtr hDevice, byte btCh);
        #endregion

        #region MT函数
        /// <summary>
        /// Unlike the BC and RT init calls, this one returns a short, and MTSP_Init keeps that
        /// type.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short MT_Init(IntPtr hDevice, byte btCh);

        /// <summary>
        /// The filter table is passed by ref, so the native side reads the caller's struct through
        /// a pointer.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void MT_SetCmdFilterTable(IntPtr hDevice, byte btCh, ref MT_CMD_FILTER_TABLE_STRUCT FTable);

        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MT_GetMsgNum_Newly(IntPtr hDevice, byte btCh);

        //MT_ReadMSG
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MT_ReadMSG(IntPtr hDevice, byte btCh, ref RMSG_STRUCT Msg);

        /// <summary>
        /// This returns uint. The Enable flag is a short, as with the other enable-style bindings.
        /// </summary>
        [DllImport("MIL1553B.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MT_Start(IntPtr hDevice, byte btCh, short Enable);
        #endregion


        #endregion

        #region 1553B函数

        /// <summary>
        /// This is the only wrapper with no zero-handle check, because the handle is an output here
        /// and is normally zero before the call.
        /// </summary>
        public int M1553BSP_Open(ref IntPtr hDevice, byte CardId)
        {
            // Calling a DllImport method loads the library on first use. If it is missing, or
            // lacks the entry point, the call throws before any native code runs, and hDevice
            // keeps its prior value.
            try
            {
                return M1553_Open(ref hDevice, CardId);
            }
            catch (Exception e)
            {
                // A failed load or call shows up to the caller as a 0 return. The caller cannot
                // tell this apart from a native function that itself returned 0.
                return 0;
            }
        }

        //关闭201UI_Internal卡
        public int M1553BSP_Close(IntPtr hDevice)
        {
            // Here and in every wrapper below, the try block turns any exception from marshalling
            // or from the native call into the default result.
            try
            {
                // IntPtr.ToString yields the decimal value of the pointer, so only a zero handle
                // gives "0". For example, a handle of 0x1A2B prints "6699" and passes the check.
                if (hDevice.ToString() != "0")
                    return M1553_Close(hDevice);
                // For a zero handle, close is skipped and 0 is returned without touching the
                // library.
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        //设备软件复位
        public int M1553BSP_Reset(IntPtr hDevice)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_Reset(hDevice);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int M1553BSP_GetDevParInfo(IntPtr hDevice, ref ST_DEVPARST stParInfo)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_GetDevParInfo(hDevice, ref stParInfo);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int M1553BSP_GetDevBusInfo(IntPtr hDevice, ref ST_DEVBUSST stBusInfo)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_GetDevBusInfo(hDevice, ref stBusInfo);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// The event handle goes out through ref phEvt only when the device handle is non-zero.
        /// Otherwise phEvt is left as the caller set it.
        /// </summary>
        public int M1553BSP_CreateIntEvt(IntPtr hDevice, ref IntPtr phEvt)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_CreateIntEvt(hDevice, ref phEvt);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// The handle check and the exception both produce 0 here. The result is unsigned, so there
        /// is no negative value to signal failure.
        /// </summary>
        public UInt32 M1553BSP_WaitIntEvt(IntPtr hDevice, IntPtr phEvt)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_WaitIntEvt(hDevice, phEvt);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int M1553BSP_CloseIntEvt(IntPtr hDevice, IntPtr phEvt)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_CloseIntEvt(hDevice, phEvt);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /*
	    功能描述：设置接口的时标记录功能。
	    参数功能：
	    IntPtr hDevice ：设备句柄（输入）
	    byte ChanNo：通道号（输入）
	    short  Enable ：控制，1-加时标（微秒级）功能;0-不加时标（微秒级）功能
	    */

        public int M1553BSP_AddTimeTag(IntPtr hDevice, byte ChanNo, short Enable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_AddTimeTag(hDevice, ChanNo, Enable);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int M1553BSP_SetResponseTimeout(IntPtr hDevice, byte ChanNo, ushort TimeOut)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_SetResponseTimeout(hDevice, ChanNo, TimeOut);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// This is a void wrapper: a zero handle or an exception just returns, so the caller gets
        /// no signal that the mask register was not written.
        /// </summary>
        public void M1553BSP_SetIntMaskReg(IntPtr hDevice, byte ChanNo, ref INTERRUPT_MASK_REGISTER_STRUCT IntReg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    M1553_SetIntMaskReg(hDevice, ChanNo, ref IntReg);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This takes the config as a raw pointer to unmanaged memory instead of a ref struct. It
        /// copies the struct in, calls the native function, and copies any changes back out.
        /// </summary>
        public int M1553_RTC_Cfg(IntPtr hDevice, byte ChanNo, IntPtr pRTCCfg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    // The unmanaged bytes at pRTCCfg are read into a managed RTC_CFG_STRUCT using
                    // its marshalling layout. pRTCCfg must point to a block at least that large.
                    RTC_CFG_STRUCT rtcCfg = (RTC_CFG_STRUCT)Marshal.PtrToStructure(pRTCCfg, typeof(RTC_CFG_STRUCT));
                    // Passing rtcCfg by ref makes overload resolution pick the static DllImport
                    // binding rather than this method itself.
                    int result = M1553_RTC_Cfg(hDevice, ChanNo, ref rtcCfg);
                    // The struct is written back with fDeleteOld false, so nothing already in the
                    // buffer is freed. Any values the native call changed then reach the caller's
                    // memory.
                    Marshal.StructureToPtr(rtcCfg, pRTCCfg, false);
                    // The native result is returned only after the copy-back. If marshalling
                    // throws, the catch below returns 0 instead.
                    return result;
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }


        public int M1553BSP_Set_RTC_Resolution(IntPtr hDevice, byte ChanNo, byte Resolution)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_Set_RTC_Resolution(hDevice, ChanNo, Resolution);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// The Int64 time is returned directly. A zero handle or an exception also yields 0, which
        /// looks the same as a clock reading of zero.
        /// </summary>
        public Int64 M1553BSP_Get_RTC_Time(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_Get_RTC_Time(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// The time is forwarded unchanged. The void return means a skipped or failed call is
        /// silent.
        /// </summary>
        public void M1553BSP_Set_RTC_Time(IntPtr hDevice, byte ChanNo, Int64 Time)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    M1553_Set_RTC_Time(hDevice, ChanNo, Time);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This is forwarded only for a non-zero handle. ModeSel goes through as the caller gave
        /// it.
        /// </summary>
        public int M1553BSP_WorkMode(IntPtr hDevice, byte ChanNo, byte ModeSel)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return M1553_WorkMode(hDevice, ChanNo, ModeSel);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        #endregion

        #region BCSP函数
        /// <summary>
        /// The BCSP wrappers keep the same pattern: handle check, direct call, and 0 or a silent
        /// return on a zero handle or an exception.
        /// </summary>
        public int BCSP_Init(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_Init(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int BCSP_Retry(IntPtr hDevice, byte btCh, short Enable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_Retry(hDevice, btCh, Enable);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        public void BCSP_SetRetryNum(IntPtr hDevice, byte btCh, byte Num)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    BC_SetRetryNum(hDevice, btCh, Num);
            }
            catch (Exception e)
            {
            }
        }
       
        public int BCSP_SetRetryCase(IntPtr hDevice, byte btCh, ref RETRY_CASE_STRUCT Retry)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_SetRetryCase(hDevice, btCh, ref Retry);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        public int BCSP_RetryChanSel(IntPtr hDevice, byte btCh, ref RETRY_CHANNEL_SEL_STRUCT ChanSel)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_RetryChanSel(hDevice, btCh, ref ChanSel);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        public int BCSP_StopOnError(IntPtr hDevice, byte btCh, ref STOP_ON_ERR_STRUCT Err)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_StopOnError(hDevice, btCh, ref Err);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        public int BCSP_OnStatusSet(IntPtr hDevice, byte btCh, ref STATUS_SET_STRUCT Status)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_OnStatusSet(hDevice, btCh, ref Status);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Msg is passed by ref, so the native side reads the caller's SMSG_STRUCT through a
        /// pointer rather than a copy made here.
        /// </summary>
        public int BCSP_WriteMsg(IntPtr hDevice, byte btCh, ushort MsgId, ref SMSG_STRUCT Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_WriteMsg(hDevice, btCh, MsgId, ref Msg);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        public int BCSP_AddEndOfListFlag(IntPtr hDevice, byte btCh, ushort MsgId)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_AddEndOfListFlag(hDevice, btCh, MsgId);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        public int BCSP_MsgRunCtl(IntPtr hDevice, byte btCh, ushort MsgId, short Run)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_MsgRunCtl(hDevice, btCh, MsgId, Run);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// This returns UInt32 to match the binding. The caller's SMSG_STRUCT is filled in place
        /// when the handle is non-zero.
        /// </summary>
        public UInt32 BCSP_GetMsgInfo(IntPtr hDevice, byte btCh, ushort MsgId, ref SMSG_STRUCT Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_GetMsgInfo(hDevice, btCh, MsgId, ref Msg);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// DataBuf is handed straight to the native call. WordCnt is a byte, so one call can
        /// describe at most 255 words, whatever the array length.
        /// </summary>
        public int BCSP_WriteDataBlock(IntPtr hDevice, byte btCh, ushort MsgId, byte WordCnt, ushort[] DataBuf)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_WriteDataBlock(hDevice, btCh, MsgId, WordCnt, DataBuf);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int BCSP_Start(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_Start(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// This is a void wrapper, so a stop request against a zero handle is dropped silently.
        /// </summary>
        public void BCSP_Stop(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    BC_Stop(hDevice, btCh);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// When the handle is zero or the call throws, MsgId keeps whatever value the caller passed
        /// in.
        /// </summary>
        public void BCSP_GetLastMsgId(IntPtr hDevice, byte btCh, ref ushort MsgId)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    BC_GetLastMsgId(hDevice, btCh, ref MsgId);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This returns the native int. A zero handle gives 0, the same value the native function
        /// could itself return.
        /// </summary>
        public int BCSP_IsMSGOver(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_IsMSGOver(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        //该函数要配合BC_IsMSGOver一起使用
        public UInt16 BCSP_GetMsgNum_Newly(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_GetMsgNum_Newly(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        public UInt32 BCSP_GetMsgCnt_Total(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_GetMsgCnt_Total(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// MsgId and Msg are updated in place only when the native call runs. Otherwise both keep
        /// the caller's values.
        /// </summary>
        public void BCSP_ReadNextMsg(IntPtr hDevice, byte btCh, ref ushort MsgId, ref RMSG_STRUCT Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    BC_ReadNextMsg(hDevice, btCh, ref MsgId, ref Msg);
            }
            catch (Exception e)
            {
            }
        }

        public void BCSP_ReadLastMsg(IntPtr hDevice, byte btCh, ref ushort MsgId, ref RMSG_STRUCT Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    BC_ReadLastMsg(hDevice, btCh, ref MsgId, ref Msg);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This is the same as the read wrappers above, except that the native int result is also
        /// returned, with 0 on a zero handle or an exception.
        /// </summary>
        public int BCSP_GetMsg_Refresh(IntPtr hDevice, byte btCh, ref ushort MsgId, ref RMSG_STRUCT Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_GetMsg_Refresh(hDevice, btCh, ref MsgId, ref Msg);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int BCSP_IsRunning(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return BC_IsRunning(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        #endregion

        #region RTSP函数
        /// <summary>
        /// The RTSP wrappers forward to the RT bindings with the same handle check and catch-all.
        /// </summary>
        public int RTSP_Init(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return RT_Init(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public void RTSP_TxMode(IntPtr hDevice, byte btCh, byte btLocalAddr, ref RT_TX_MODE_STRUCT TxMode)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    RT_TxMode(hDevice, btCh, btLocalAddr, ref TxMode);
            }
            catch (Exception e)
            {
            }
        }
        
        /// <summary>
        /// RTEnable is forwarded as an unsigned 32-bit value without change.
        /// </summary>
        public int RTSP_Select(IntPtr hDevice, byte btCh, UInt32 RTEnable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return RT_Select(hDevice, btCh, RTEnable);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public void RTSP_ClearTTagOnSync(IntPtr hDevice, byte btCh, short Enable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    RT_ClearTTagOnSync(hDevice, btCh, Enable);
            }
            catch (Exception e)
            {
            }
        }

        public void RTSP_LoadTTagOnSync(IntPtr hDevice, byte btCh, short Enable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    RT_LoadTTagOnSync(hDevice, btCh, Enable);
            }
            catch (Exception e)
            {
            }
        }

        public int RTSP_Status_Set(IntPtr hDevice, byte btCh, byte RTAddr, ref RT_STATUS_WORD_STRUCT StatusWord)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return RT_Status_Set(hDevice, btCh, RTAddr, ref StatusWord);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int RTSP_IllegalCmd(IntPtr hDevice, byte btCh, short Enable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return RT_IllegalCmd(hDevice, btCh, Enable);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int RTSP_RevIllegalData(IntPtr hDevice, byte btCh, short Enable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return RT_RevIllegalData(hDevice, btCh, Enable);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// This keeps the same check and call pattern, written on one line here.
        /// </summary>
        public int RTSP_SetIllegalCmdTable(IntPtr hDevice, byte btCh, ref RT_Illegal_CMD_TABLE_STRUCT CmdTable)
        {
            try
            {
                // CmdTable is passed by ref, so the native call reads the caller's struct
                // directly.
                if (hDevice.ToString() != "0") return RT_SetIllegalCmdTable(hDevice, btCh, ref CmdTable);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public void RTSP_SetVectorWord(IntPtr hDevice, byte btCh, byte RTAddr, ushort VectorWord)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    RT_SetVectorWord(hDevice, btCh, RTAddr, VectorWord);
            }
            catch (Exception e)
            {
            }
        }
        
        public void RTSP_GetVectorWord(IntPtr hDevice, byte btCh, byte RTAddr, ref ushort VectorWord)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    RT_GetVectorWord(hDevice, btCh, RTAddr, ref VectorWord);
            }
            catch (Exception e)
            {
            }
        }

        public void RTSP_SetBITWord(IntPtr hDevice, byte btCh, byte RTAddr, ushort BITWord)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    RT_SetBITWord(hDevice, btCh, RTAddr, BITWord);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Msg and MsgLen are forwarded together. Only MsgLen tells the library how many words to
        /// use.
        /// </summary>
        public int RTSP_SendMSG(IntPtr hDevice, byte btCh, byte RTAddr, byte SubAddr, ushort MsgLen, ushort[] Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    return RT_SendMSG(hDevice, btCh, RTAddr, SubAddr, MsgLen, Msg);
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// The count comes back as UInt16. A zero handle or an exception reads as 0, the same as no
        /// new received messages.
        /// </summary>
        public UInt16 RTSP_GetMsgNum_Rx_Newly(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return RT_GetMsgNum_Rx_Newly(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public UInt16 RTSP_GetMsgNum_Tx_Newly(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                    return RT_GetMsgNum_Tx_Newly(hDevice, btCh);
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Msg is filled through the ref pointer when the handle is non-zero. Otherwise it is left
        /// as the caller set it.
        /// </summary>
        public int RTSP_ReadMSG_Rx(IntPtr hDevice, byte btCh, ref RMSG_STRUCT Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    return RT_ReadMSG_Rx(hDevice, btCh, ref Msg);
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public int RTSP_ReadMSG_Tx(IntPtr hDevice, byte btCh, ref RMSG_STRUCT Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    return RT_ReadMSG_Tx(hDevice, btCh, ref Msg);
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// WordCnt and DataBuf pass through as ref arguments, so both are written only when the
        /// native call actually runs.
        /// </summary>
        public void RTSP_Get_Newly_RData(IntPtr hDevice, byte btCh, byte RTAddr, byte SubAddr, ref byte WordCnt, ref ushort DataBuf)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    RT_Get_Newly_RData(hDevice, btCh, RTAddr, SubAddr, ref WordCnt, ref DataBuf);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This returns the native uint unchanged. A zero handle gives 0 without calling the
        /// library.
        /// </summary>
        public uint RTSP_Get_Delta_Time(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    return RT_Get_Delta_Time(hDevice, btCh);
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        #endregion

        #region MTSP函数
        /// <summary>
        /// The return type is short to match MT_Init, and the zero-handle and exception defaults
        /// are also 0.
        /// </summary>
        public short MTSP_Init(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    return MT_Init(hDevice, btCh);
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// This is a void wrapper: the filter table is sent only for a non-zero handle, and
        /// failures return silently.
        /// </summary>
        public void MTSP_SetCmdFilterTable(IntPtr hDevice, byte btCh, ref MT_CMD_FILTER_TABLE_STRUCT FTable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    MT_SetCmdFilterTable(hDevice, btCh, ref FTable);
                }
            }
            catch (Exception e)
            {
            }
        }
        
        /// <summary>
        /// The count is uint here, wider than the UInt16 counts from the BC and RT wrappers,
        /// because it follows the MT binding.
        /// </summary>
        public uint MTSP_GetMsgNum_Newly(IntPtr hDevice, byte btCh)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    return MT_GetMsgNum_Newly(hDevice, btCh);
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Msg is filled in place by the native read. The int result is returned, or 0 on a zero
        /// handle or an exception.
        /// </summary>
        public int MTSP_ReadMSG(IntPtr hDevice, byte btCh, ref RMSG_STRUCT Msg)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    return MT_ReadMSG(hDevice, btCh, ref Msg);
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Enable is forwarded as a short and the uint result is returned as is, with the same 0
        /// defaults as the other wrappers.
        /// </summary>
        public uint MTSP_Start(IntPtr hDevice, byte btCh, short Enable)
        {
            try
            {
                if (hDevice.ToString() != "0")
                {
                    return MT_Start(hDevice, btCh, Enable);
                }
                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        #endregion

    }

}
