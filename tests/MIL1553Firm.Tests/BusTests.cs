/*
 * Integration tests that run BC message lists on channel 0 of card 2 and check what the BC, the
 * selected RTs 5 and 6 and the monitor each record. xUnit makes a new instance for every test, so
 * the constructor opens and configures the card and Dispose closes it around each one. Tests build
 * command words with Cmd, load them with Write, run the list with Run and read RT receive data
 * with RData. Run reads its result as soon as Start returns, without waiting.
 */
using System;
using System.Runtime.InteropServices;
using M1553BSP;
using TELSALIA.Detector.TC.Sys.DataStructModel;
using Xunit;

namespace MIL1553Firm.Tests
{
    // 卡 2 通道 0：BC、RT、MT 同在一条总线上，RT 5 和 6 被选中
    public class BusTests : IDisposable
    {
        private readonly M1553BSPAPI api = new M1553BSPAPI();
        private IntPtr h;

        public BusTests()
        {
            api.M1553BSP_Open(ref h, 2);
            api.M1553BSP_WorkMode(h, 0, 7);
            // Bit n of the mask selects RT address n, so only RTs 5 and 6 answer; commands to any
            // other address get no response.
            api.RTSP_Select(h, 0, 1u << 5 | 1u << 6);
        }

        public void Dispose()
        {
            api.M1553BSP_Close(h);
        }

        /// <summary>
        /// Packs a MIL-STD-1553 command word: address in bits 15-11, T/R in bit 10, subaddress in
        /// bits 9-5 and count in bits 4-0. wc &amp; 31 turns a count of 32 into 0, the standard
        /// code for 32 words. For example, Cmd(5, 0, 3, 3) gives 0x2863.
        /// </summary>
        private static ushort Cmd(int rt, int tr, int sa, int wc)
        {
            return (ushort)(rt << 11 | tr << 10 | sa << 5 | (wc & 31));
        }

        /// <summary>
        /// Writes BC message id and asserts the card accepts it. The data block is written only
        /// when words are passed, so transmit commands leave it empty. Callers name data because
        /// the optional parameters come before it.
        /// </summary>
        private void Write(ushort id, ushort cmd, ushort control = 0, ushort cmd2 = 0, ushort gap = 0, params ushort[] data)
        {
            SMSG_STRUCT msg = new SMSG_STRUCT { Control = control, CmdWord1 = cmd, CmdWord2 = cmd2, GapTime = gap };
            Assert.Equal(1, api.BCSP_WriteMsg(h, 0, id, ref msg));
            if (data.Length > 0)
                Assert.Equal(1, api.BCSP_WriteDataBlock(h, 0, id, (byte)data.Length, data));
        }

        /// <summary>
        /// Marks id last as the end of the list, which Start requires, then runs the list. It
        /// returns the result of the last executed message, which is message 1, not message last,
        /// when stop-on-error ends the list early.
        /// </summary>
        private RMSG_STRUCT Run(ushort last)
        {
            api.BCSP_AddEndOfListFlag(h, 0, last);
            Assert.Equal(1, api.BCSP_Start(h, 0));
            ushort id = 0;
            RMSG_STRUCT r = new RMSG_STRUCT();
            api.BCSP_ReadLastMsg(h, 0, ref id, ref r);
            return r;
        }

        /// <summary>
        /// A 1553 message carries at most 32 data words, so the buffer holds 32. The slice keeps
        /// only the cnt new words, so an empty array means nothing new arrived.
        /// </summary>
        private ushort[] RData(byte rt, byte sa)
        {
            ushort[] buf = new ushort[32];
            byte cnt = 0;
            api.RTSP_Get_Newly_RData(h, 0, rt, sa, ref cnt, ref buf[0]);
            return buf[..cnt];
        }

        [Fact]
        public void ClockCountsBusTimeInTicksAndStampsResults()
        {
            // With resolution 2 the asserted tags fit one tick per 2 µs. Message 0 is stamped 100,
            // its 80 µs move the next tag to 140, and the next 110 µs add 55 ticks to reach 195.
            api.M1553BSP_Set_RTC_Resolution(h, 0, 2);
            api.M1553BSP_Set_RTC_Time(h, 0, 100);
            api.M1553BSP_AddTimeTag(h, 0, 1);
            Write(0, Cmd(5, 0, 1, 2), data: new ushort[] { 1, 2 });  // 4 个字：80 微秒
            Write(1, Cmd(5, 1, 1, 3), gap: 10);                      // 5 个字加间隔：110 微秒
            Run(1);
            ushort id = 0;
            RMSG_STRUCT r = new RMSG_STRUCT();
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            Assert.Equal(100u, r.TimeTag);
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            Assert.Equal(140u, r.TimeTag);
            Assert.Equal(195, api.M1553BSP_Get_RTC_Time(h, 0));

            // M1553_RTC_Cfg takes an unmanaged pointer, so the struct is copied into an
            // AllocHGlobal buffer, which is freed after the call.
            IntPtr cfg = Marshal.AllocHGlobal(Marshal.SizeOf<RTC_CFG_STRUCT>());
            Marshal.StructureToPtr(new RTC_CFG_STRUCT { Enable = 0 }, cfg, false);
            Assert.Equal(1, api.M1553_RTC_Cfg(h, 0, cfg));
            Marshal.FreeHGlobal(cfg);
            // With the clock disabled, the whole list runs again but the tag and the clock both
            // stay at 195.
            Assert.Equal(195u, Run(1).TimeTag);
            Assert.Equal(195, api.M1553BSP_Get_RTC_Time(h, 0));
        }

        [Fact]
        public void EnabledInterruptsArePendingPerChannelUntilWaitedFor()
        {
            IntPtr evt = IntPtr.Zero;
            Assert.Equal(1, api.M1553BSP_CreateIntEvt(h, ref evt));
            // CreateIntEvt takes no channel, while this mask and the list below are on channel 1
            // only.
            INTERRUPT_MASK_REGISTER_STRUCT mask = new INTERRUPT_MASK_REGISTER_STRUCT { EndOfMsg = 1, EndOfList = 1, MsgError = 1 };
            api.M1553BSP_SetIntMaskReg(h, 1, ref mask);
            api.M1553BSP_WorkMode(h, 1, 1);
            SMSG_STRUCT msg = new SMSG_STRUCT { CmdWord1 = Cmd(9, 1, 1, 1) };    // 通道 1 上没有 RT 9
            api.BCSP_WriteMsg(h, 1, 0, ref msg);
            api.BCSP_AddEndOfListFlag(h, 1, 0);
            api.BCSP_Start(h, 1);
            // The first wait returns the bits raised by the message to the absent RT 9; the second
            // returns 0 because nothing is pending any more.
            Assert.Equal(0x0700u, api.M1553BSP_WaitIntEvt(h, evt));
            Assert.Equal(0u, api.M1553BSP_WaitIntEvt(h, evt));
            Assert.Equal(1, api.M1553BSP_CloseIntEvt(h, evt));
        }

        [Fact]
        public void ListSkipsDisabledMessageAndResultsReadBack()
        {
            Write(0, Cmd(5, 0, 1, 1), data: new ushort[] { 7 });
            Write(1, Cmd(5, 0, 2, 1), data: new ushort[] { 8 });
            Write(2, Cmd(6, 1, 3, 2));
            // Disables message 1, so the list runs messages 0 and 2 only.
            api.BCSP_MsgRunCtl(h, 0, 1, 0);
            Assert.Equal(0, api.BCSP_Start(h, 0));        // 没有结束标志
            Run(2);
            // IsMSGOver reads 1 once the list ends, while IsRunning stays 1 until Stop is called
            // at the end of the test.
            Assert.Equal(1, api.BCSP_IsMSGOver(h, 0));
            Assert.Equal(1, api.BCSP_IsRunning(h, 0));
            Assert.Equal(2, api.BCSP_GetMsgNum_Newly(h, 0));
            Assert.Equal(2u, api.BCSP_GetMsgCnt_Total(h, 0));
            SMSG_STRUCT info = new SMSG_STRUCT();
            // GetMsgInfo returns a nonzero word and the stored command for executed message 2, and
            // 0 for the skipped message 1.
            Assert.Equal(0x8000u, api.BCSP_GetMsgInfo(h, 0, 2, ref info));
            Assert.Equal(Cmd(6, 1, 3, 2), info.CmdWord1);
            Assert.Equal(0u, api.BCSP_GetMsgInfo(h, 0, 1, ref info));

            ushort id = 9;
            api.BCSP_GetLastMsgId(h, 0, ref id);
            Assert.Equal(2, id);
            RMSG_STRUCT r = new RMSG_STRUCT();
            // ReadNextMsg walks unread results in list order and passes over the skipped message,
            // so id goes 0, then 2.
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            Assert.Equal((0, Cmd(5, 0, 1, 1), (ushort)7), (id, r.CmdWord1, r.Data[0]));
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            // A status word of 6 << 11 is RT 6 with no flag bits set.
            Assert.Equal((2, (ushort)(6 << 11), (ushort)2), (id, r.StatusWord1, r.WordCnt));
            Assert.Equal(0, api.BCSP_GetMsgNum_Newly(h, 0));

            id = 0;
            // GetMsg_Refresh returns 1 once for message 0 even though ReadNextMsg already read it,
            // and 0 on the repeat call.
            Assert.Equal(1, api.BCSP_GetMsg_Refresh(h, 0, ref id, ref r));
            Assert.Equal(Cmd(5, 0, 1, 1), r.CmdWord1);
            Assert.Equal(0, api.BCSP_GetMsg_Refresh(h, 0, ref id, ref r));
            api.BCSP_Stop(h, 0);
            Assert.Equal(0, api.BCSP_IsRunning(h, 0));
        }

        [Fact]
        public void BcToRtDataReachesRtWithItsStatusFlags()
        {
            RT_STATUS_WORD_STRUCT flags = new RT_STATUS_WORD_STRUCT { ServiceRequest = 1, Busy = 1 };
            // RT 5 replies with these flags: 0x0108 is service request 0x0100 plus busy 0x0008,
            // below the address in bits 15-11.
            Assert.Equal(1, api.RTSP_Status_Set(h, 0, 5, ref flags));
            Write(0, Cmd(5, 0, 3, 3), data: new ushort[] { 0x11, 0x22, 0x33 });
            RMSG_STRUCT r = Run(0);
            Assert.Equal((ushort)0x8000, r.BlockStatus);
            Assert.Equal(5 << 11 | 0x0108, r.StatusWord1);
            Assert.Equal(new ushort[] { 0x11, 0x22, 0x33 }, RData(5, 3));
            Assert.Equal(1, api.RTSP_GetMsgNum_Rx_Newly(h, 0));
            // Each call takes one receive record and returns 0 once none is left.
            Assert.Equal(1, api.RTSP_ReadMSG_Rx(h, 0, ref r));
            Assert.Equal((Cmd(5, 0, 3, 3), (ushort)3, (ushort)0x33), (r.CmdWord1, r.WordCnt, r.Data[2]));
            Assert.Equal(0, api.RTSP_ReadMSG_Rx(h, 0, ref r));
        }

        [Fact]
        public void RtToBcSendsWordsLoadedForTheSubaddress()
        {
            // Loads two words for RT 6 subaddress 7. The BC asks for three, and the word with
            // nothing loaded reads back as 0.
            Assert.Equal(1, api.RTSP_SendMSG(h, 0, 6, 7, 2, new ushort[] { 0xA1, 0xA2 }));
            // control 1 sends this message on bus B, per the bit layout noted on SMSG_STRUCT.
            Write(0, Cmd(6, 1, 7, 3), control: 1);
            RMSG_STRUCT r = Run(0);
            Assert.Equal((ushort)0xA000, r.BlockStatus);
            Assert.Equal(new ushort[] { 0xA1, 0xA2, 0 }, r.Data[..3]);
            Assert.Equal(1, api.RTSP_GetMsgNum_Tx_Newly(h, 0));
            Assert.Equal(1, api.RTSP_ReadMSG_Tx(h, 0, ref r));
            Assert.Equal((Cmd(6, 1, 7, 3), (ushort)(6 << 11)), (r.CmdWord1, r.StatusWord1));
        }

        [Fact]
        public void RtToRtAndBroadcastReachReceivingRts()
        {
            api.RTSP_SendMSG(h, 0, 6, 2, 2, new ushort[] { 0x61, 0x62 });
            // control 2 makes this an RT-to-RT message: CmdWord1 tells RT 5 to receive on
            // subaddress 4, and CmdWord2 tells RT 6 to send from subaddress 2. StatusWord1
            // therefore comes from RT 6 and StatusWord2 from RT 5.
            Write(0, Cmd(5, 0, 4, 2), control: 2, cmd2: Cmd(6, 1, 2, 2));
            // Address 31 is the 1553 broadcast address: every selected RT takes the word and none
            // replies, so StatusWord1 stays 0.
            Write(1, Cmd(31, 0, 9, 1), data: new ushort[] { 0xBB });
            Run(1);
            ushort id = 0;
            RMSG_STRUCT r = new RMSG_STRUCT();
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            Assert.Equal(((ushort)0x8000, (ushort)(6 << 11), (ushort)(5 << 11)), (r.BlockStatus, r.StatusWord1, r.StatusWord2));
            Assert.Equal(new ushort[] { 0x61, 0x62 }, RData(5, 4));
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            Assert.Equal(((ushort)0x8000, (ushort)0), (r.BlockStatus, r.StatusWord1));
            Assert.Equal(new ushort[] { 0xBB }, RData(5, 9));
            Assert.Equal(new ushort[] { 0xBB }, RData(6, 9));
        }

        [Fact]
        public void ModeCodesSendVectorAndBitWordsAndSyncTheClock()
        {
            api.RTSP_SetVectorWord(h, 0, 5, 0x1234);
            ushort vector = 0;
            api.RTSP_GetVectorWord(h, 0, 5, ref vector);
            Assert.Equal(0x1234, vector);
            api.RTSP_SetBITWord(h, 0, 5, 0x0BAD);
            // Clear-on-sync and load-on-sync are both on, so the data word 0x500 of the final
            // synchronize becomes the clock value.
            api.RTSP_ClearTTagOnSync(h, 0, 1);
            api.RTSP_LoadTTagOnSync(h, 0, 1);
            // Mode codes use subaddress 0 or 31 with the code in the count field. Code 16 returns
            // the vector word, 19 the BIT word, 1 is synchronize, and 17 is synchronize with a
            // data word.
            Write(0, Cmd(5, 1, 0, 16));                           // 60 微秒
            Write(1, Cmd(5, 1, 31, 19));                          // 60 微秒
            Write(2, Cmd(5, 1, 0, 1));                            // 同步：40 微秒
            Write(3, Cmd(5, 0, 0, 17), data: new ushort[] { 0x500 });
            Run(3);
            ushort id = 0;
            RMSG_STRUCT r = new RMSG_STRUCT();
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            Assert.Equal(0x1234, r.Data[0]);
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            Assert.Equal(0x0BAD, r.Data[0]);
            Assert.Equal(0x500, api.M1553BSP_Get_RTC_Time(h, 0));
            Assert.Equal(40u, api.RTSP_Get_Delta_Time(h, 0));

            // With loading off, the list is cut at message 2, which is the synchronize without
            // data, and the clock then reads 0.
            api.RTSP_LoadTTagOnSync(h, 0, 0);
            Run(2);
            Assert.Equal(0, api.M1553BSP_Get_RTC_Time(h, 0));
        }

        [Fact]
        public void MonitorRecordsTheListOnceStarted()
        {
            Write(0, Cmd(5, 0, 1, 1), data: new ushort[] { 3 });
            Write(1, Cmd(6, 1, 1, 1));
            Run(1);
            // Work mode from the constructor alone records nothing; MTSP_Start has to come before
            // the list.
            Assert.Equal(0u, api.MTSP_GetMsgNum_Newly(h, 0));
            Assert.Equal(1u, api.MTSP_Start(h, 0, 1));
            Run(1);
            Assert.Equal(2u, api.MTSP_GetMsgNum_Newly(h, 0));
            RMSG_STRUCT r = new RMSG_STRUCT();
            Assert.Equal(1, api.MTSP_ReadMSG(h, 0, ref r));
            Assert.Equal((Cmd(5, 0, 1, 1), (ushort)3), (r.CmdWord1, r.Data[0]));
            Assert.Equal(1, api.MTSP_ReadMSG(h, 0, ref r));
            Assert.Equal(Cmd(6, 1, 1, 1), r.CmdWord1);
            Assert.Equal(0, api.MTSP_ReadMSG(h, 0, ref r));
        }
        [Fact]
        public void NoResponseAndRetryOnTheOtherBus()
        {
            Write(0, Cmd(5, 0, 1, 2), data: new ushort[] { 4, 5 });
            // Timeout 7 is too short for RT 5's reply, so the message ends with no response. The
            // later runs show that 14 is enough once RT 5 answers.
            Assert.Equal(1, api.M1553BSP_SetResponseTimeout(h, 0, 7));
            Assert.Equal((ushort)0x9400, Run(0).BlockStatus);

            api.M1553BSP_SetResponseTimeout(h, 0, 14);
            RT_TX_MODE_STRUCT inhibit = new RT_TX_MODE_STRUCT { InhibitA = 1 };
            // With RT 5 silent on bus A, the message still gets no response even with the longer
            // timeout.
            api.RTSP_TxMode(h, 0, 5, ref inhibit);
            RMSG_STRUCT r = Run(0);
            Assert.Equal(((ushort)0x9400, (ushort)0), (r.BlockStatus, r.StatusWord1));

            RETRY_CASE_STRUCT cases = new RETRY_CASE_STRUCT { NoResponse = 1 };
            // The first retry stays on bus A and fails again. The second moves to bus B, where RT
            // 5 answers and stores the words.
            RETRY_CHANNEL_SEL_STRUCT sel = new RETRY_CHANNEL_SEL_STRUCT { FirstRetry = 0, SecondRetry = 1 };
            api.BCSP_SetRetryCase(h, 0, ref cases);
            api.BCSP_RetryChanSel(h, 0, ref sel);
            api.BCSP_SetRetryNum(h, 0, 2);
            Assert.Equal(1, api.BCSP_Retry(h, 0, 1));
            r = Run(0);
            Assert.Equal(((ushort)0xA100, (ushort)(5 << 11)), (r.BlockStatus, r.StatusWord1));
            Assert.Equal(new ushort[] { 4, 5 }, RData(5, 1));
        }

        [Fact]
        public void StopOnErrorEndsTheListAndStopsTheBc()
        {
            Write(0, Cmd(5, 0, 1, 1), data: new ushort[] { 1 });
            Write(1, Cmd(9, 0, 1, 1), data: new ushort[] { 2 });     // RT 9 没有被选中
            Write(2, Cmd(5, 0, 2, 1), data: new ushort[] { 3 });
            STOP_ON_ERR_STRUCT stop = new STOP_ON_ERR_STRUCT { MsgError = 1 };
            // Stopping on message error ends the list at the failing message 1, so message 2 is
            // never sent, the total stays 2 and the BC stops running.
            Assert.Equal(1, api.BCSP_StopOnError(h, 0, ref stop));
            Assert.Equal((ushort)0x9400, Run(2).BlockStatus);
            Assert.Equal(2u, api.BCSP_GetMsgCnt_Total(h, 0));
            Assert.Equal((0, 1), (api.BCSP_IsRunning(h, 0), api.BCSP_IsMSGOver(h, 0)));
            SMSG_STRUCT info = new SMSG_STRUCT();
            Assert.Equal(0u, api.BCSP_GetMsgInfo(h, 0, 2, ref info));
        }

        [Fact]
        public void StatusSetMarksTheResultWithoutError()
        {
            RT_STATUS_WORD_STRUCT flags = new RT_STATUS_WORD_STRUCT { Busy = 1 };
            // RT 6 replies busy, but with no status-set mask the BC reports the same block status
            // as for a clean message.
            api.RTSP_Status_Set(h, 0, 6, ref flags);
            Write(0, Cmd(6, 1, 1, 1));
            Assert.Equal((ushort)0x8000, Run(0).BlockStatus);
            STATUS_SET_STRUCT status = new STATUS_SET_STRUCT { Busy = 1 };
            // Once busy counts as status set, the block status gains the extra bit seen in 0x8200,
            // and the status word still carries busy 0x0008.
            Assert.Equal(1, api.BCSP_OnStatusSet(h, 0, ref status));
            RMSG_STRUCT r = Run(0);
            Assert.Equal(((ushort)0x8200, (ushort)(6 << 11 | 0x0008)), (r.BlockStatus, r.StatusWord1));
        }

        [Fact]
        public void IllegalCommandsAnswerMessageErrorAndKeepDataOnlyWhenAsked()
        {
            RT_Illegal_CMD_TABLE_STRUCT table = new RT_Illegal_CMD_TABLE_STRUCT { Table = new uint[64] };
            // Entry 5 * 2 + 0 is RT 5 receive, with bit 3 marking subaddress 3 illegal; entry 5 *
            // 2 + 1 is RT 5 transmit, with subaddress 7 illegal.
            table.Table[5 * 2 + 0] = 1u << 3;
            table.Table[5 * 2 + 1] = 1u << 7;
            Assert.Equal(1, api.RTSP_SetIllegalCmdTable(h, 0, ref table));
            Assert.Equal(1, api.RTSP_IllegalCmd(h, 0, 1));
            api.RTSP_SendMSG(h, 0, 5, 7, 1, new ushort[] { 0x77 });
            Write(0, Cmd(5, 1, 7, 1));
            Write(1, Cmd(5, 0, 3, 2), data: new ushort[] { 1, 2 });
            Run(1);
            ushort id = 0;
            RMSG_STRUCT r = new RMSG_STRUCT();
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            // The illegal transmit gets a status word with message error 0x0400 and no data words,
            // even though 0x77 was loaded.
            Assert.Equal(((ushort)0x9000, (ushort)(5 << 11 | 0x0400), (ushort)0, (ushort)0), (r.BlockStatus, r.StatusWord1, r.WordCnt, r.Data[0]));
            api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
            Assert.Equal(((ushort)0x9000, (ushort)(5 << 11 | 0x0400)), (r.BlockStatus, r.StatusWord1));
            // Data from the illegal receive is dropped, and no receive record is made until
            // RevIllegalData is set.
            Assert.Empty(RData(5, 3));
            Assert.Equal(0, api.RTSP_GetMsgNum_Rx_Newly(h, 0));

            Assert.Equal(1, api.RTSP_RevIllegalData(h, 0, 1));
            Run(1);
            Assert.Equal(new ushort[] { 1, 2 }, RData(5, 3));
            Assert.Equal(1, api.RTSP_GetMsgNum_Rx_Newly(h, 0));
        }

        [Fact]
        public void MonitorRecordsOnlyWhatTheFilterLetsThrough()
        {
            MT_CMD_FILTER_TABLE_STRUCT filter = new MT_CMD_FILTER_TABLE_STRUCT { Table = new uint[64] };
            // Only RT 6 transmit on subaddress 1 is marked, so of the three messages only message
            // 1 is recorded.
            filter.Table[6 * 2 + 1] = 1u << 1;
            api.MTSP_SetCmdFilterTable(h, 0, ref filter);
            api.MTSP_Start(h, 0, 1);
            Write(0, Cmd(5, 0, 1, 1), data: new ushort[] { 3 });
            Write(1, Cmd(6, 1, 1, 1));
            Write(2, Cmd(6, 1, 2, 1));
            Run(2);
            RMSG_STRUCT r = new RMSG_STRUCT();
            Assert.Equal(1u, api.MTSP_GetMsgNum_Newly(h, 0));
            Assert.Equal(1, api.MTSP_ReadMSG(h, 0, ref r));
            Assert.Equal(Cmd(6, 1, 1, 1), r.CmdWord1);
        }
    }
}
