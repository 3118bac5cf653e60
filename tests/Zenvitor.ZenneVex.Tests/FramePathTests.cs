/*
 * Checks that a frame given to WXFuAgentServiceMgr.WXFUAgentProcess reaches the
 * ProcessDelegateHandle callback with the same buffer address, width and height. It also checks
 * that processing with no callback set does not throw. The agent is uninitialized and the
 * unmanaged buffer freed in finally, so a failed assert leaks neither agent state nor memory.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using Zenvitor.ZenneVex.Apis;

namespace Zenvitor.ZenneVex.Tests
{
    /// <summary>
    /// The live preview hands each cropped webcam frame to the beauty agent, whose callback passes
    /// it on to the renderer through ProcessDelegateHandle.
    /// </summary>
    public class FramePathTests
    {
        [Fact]
        public void ProcessedFrameReachesTheSubscriberAndIsDroppedWithoutOne()
        {
            const int width = 4, height = 2;
            // 4 × 2 pixels at 4 bytes each gives 32 bytes; the contents are never written, since
            // only the pointer and the size are compared.
            IntPtr frame = Marshal.AllocHGlobal(width * height * 4);
            try
            {
                WXFuAgentServiceMgr.WXFUAgentInit();
                IntPtr seenBuffer = IntPtr.Zero;
                int seenWidth = 0, seenHeight = 0;
                WXFuAgentServiceMgr.ProcessDelegateHandle = (buff, w, h) => { seenBuffer = buff; seenWidth = w; seenHeight = h; };

                WXFuAgentServiceMgr.WXFUAgentProcess(frame, width, height);

                Assert.Equal(frame, seenBuffer);
                Assert.Equal((width, height), (seenWidth, seenHeight));

                WXFuAgentServiceMgr.ProcessDelegateHandle = null;
                // No assert follows: the test fails here only if processing without a subscriber
                // throws.
                WXFuAgentServiceMgr.WXFUAgentProcess(frame, width, height);
            }
            finally
            {
                WXFuAgentServiceMgr.WXFUAgentUnInit();
                Marshal.FreeHGlobal(frame);
            }
        }
    }
}
