/*
 * Drives one short exchange on channel 0 of card 0 with BC, RT and MT all enabled. RT 5 is
 * selected and preloaded, and the BC list then sends it a receive command and a transmit command.
 * Results are read back from the BC, from the RT receive buffer and from the monitor count.
 */
using System;
using M1553BSP;
using TELSALIA.Detector.TC.Sys.DataStructModel;

// 打开卡 0，在通道 0 上用 BC 对 RT 5 发一个 BC-RT 和一个 RT-BC 消息，并由 MT 监视
M1553BSPAPI api = new M1553BSPAPI();
IntPtr h = IntPtr.Zero;
// Open reports failure as 0, and exit code 1 is returned before any other call uses the handle.
if (api.M1553BSP_Open(ref h, 0) == 0)
{
    Console.WriteLine("card 0 not opened");
    return 1;
}
ST_DEVPARST par = new ST_DEVPARST();
api.M1553BSP_GetDevParInfo(h, ref par);
Console.WriteLine($"card {par.CardId}: {par.ChanNum} channels, version 0x{par.Version:X4}");

api.M1553BSP_WorkMode(h, 0, 7);                 // BC + RT + MT
api.RTSP_Select(h, 0, 1u << 5);
api.RTSP_SendMSG(h, 0, 5, 2, 2, new ushort[] { 0xCAFE, 0xBEEF });
api.MTSP_Start(h, 0, 1);

// Shifts bind tighter than |, so the address, the T/R bit, the subaddress and the word count each
// land in their own field.
SMSG_STRUCT msg = new SMSG_STRUCT { CmdWord1 = 5 << 11 | 1 << 5 | 3 };              // BC -> RT 5 子地址 1，3 个字
api.BCSP_WriteMsg(h, 0, 0, ref msg);
api.BCSP_WriteDataBlock(h, 0, 0, 3, new ushort[] { 0x0001, 0x0002, 0x0003 });
msg = new SMSG_STRUCT { CmdWord1 = 5 << 11 | 1 << 10 | 2 << 5 | 2 };                // RT 5 子地址 2 -> BC，2 个字
api.BCSP_WriteMsg(h, 0, 1, ref msg);
api.BCSP_AddEndOfListFlag(h, 0, 1);
api.BCSP_Start(h, 0);

ushort id = 0;
RMSG_STRUCT r = new RMSG_STRUCT();
for (int n = api.BCSP_GetMsgNum_Newly(h, 0); n > 0; n--)
{
    api.BCSP_ReadNextMsg(h, 0, ref id, ref r);
    Console.WriteLine($"BC msg {id}: cmd 0x{r.CmdWord1:X4} status 0x{r.StatusWord1:X4} block 0x{r.BlockStatus:X4} words {string.Join(" ", Array.ConvertAll(r.Data[..r.WordCnt], w => w.ToString("X4")))}");
}
ushort[] data = new ushort[32];
byte cnt = 0;
// The call fills the array through a reference to its first element and sets cnt, so only
// data[..cnt] is printed.
api.RTSP_Get_Newly_RData(h, 0, 5, 1, ref cnt, ref data[0]);
Console.WriteLine($"RT 5 subaddress 1 received {string.Join(" ", Array.ConvertAll(data[..cnt], w => w.ToString("X4")))}");
Console.WriteLine($"monitor recorded {api.MTSP_GetMsgNum_Newly(h, 0)} messages");
api.M1553BSP_Close(h);
return 0;
