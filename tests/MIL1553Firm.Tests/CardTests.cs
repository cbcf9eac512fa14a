/*
 * Checks card-level calls outside any bus list: opening card 1, reading its parameters and bus
 * location, resetting it and closing it. Also checks that a card id that fails to open leaves
 * every later call returning 0.
 */
using System;
using M1553BSP;
using TELSALIA.Detector.TC.Sys.DataStructModel;
using Xunit;

namespace MIL1553Firm.Tests
{
    public class CardTests
    {
        private readonly M1553BSPAPI api = new M1553BSPAPI();

        [Fact]
        public void OpenReadInfoResetAndClose()
        {
            IntPtr h = IntPtr.Zero;
            Assert.Equal(1, api.M1553BSP_Open(ref h, 1));
            Assert.NotEqual(IntPtr.Zero, h);
            ST_DEVPARST par = new ST_DEVPARST();
            Assert.Equal(1, api.M1553BSP_GetDevParInfo(h, ref par));
            Assert.Equal((1, 2, 0x0100), (par.CardId, par.ChanNum, par.Version));
            ST_DEVBUSST bus = new ST_DEVBUSST();
            Assert.Equal(1, api.M1553BSP_GetDevBusInfo(h, ref bus));
            Assert.Equal((0, 1), (bus.BusNo, bus.SlotNo));

            api.M1553BSP_Set_RTC_Time(h, 1, 500);
            // Reset clears the channel 1 clock that was just set to 500.
            Assert.Equal(1, api.M1553BSP_Reset(h));
            Assert.Equal(0, api.M1553BSP_Get_RTC_Time(h, 1));

            Assert.Equal(1, api.M1553BSP_Close(h));
            // After Close the handle no longer works, so Reset returns 0.
            Assert.Equal(0, api.M1553BSP_Reset(h));
        }

        [Fact]
        public void BadCardIdLeavesHandleZeroAndEveryCallReturnsZero()
        {
            IntPtr h = IntPtr.Zero;
            Assert.Equal(0, api.M1553BSP_Open(ref h, 7));
            Assert.Equal(IntPtr.Zero, h);
            ST_DEVPARST par = new ST_DEVPARST();
            Assert.Equal(0, api.M1553BSP_GetDevParInfo(h, ref par));
            // The failed call leaves par as it was, so ChanNum keeps its default of 0.
            Assert.Equal(0, par.ChanNum);
            Assert.Equal(0, api.M1553BSP_WorkMode(h, 0, 1));
            Assert.Equal(0, api.BCSP_Start(h, 0));
            Assert.Equal(0, api.M1553BSP_Close(h));
        }
    }
}
