/*
 * Exposes the video core to a COM host as an add-in. Init stores the host's connection in V7Data.
 * Each recognized number from the inherited NumberRecognized event then goes to the host as an
 * external event and a status-line message. Init must run before any recognition, because the
 * handler reaches the host only through V7Data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Recar2.Com;

namespace Recar2.AddIn
{
    [ComVisible(true)]
    [ProgId("AddIn.RecarKernel1CInterop")]
    [Guid("40B2A543-3C8D-41f5-B529-D5EAC46F2197")]
    internal sealed class RecarKernel1CInterop : VideoCoreCom, IInitDone
    {
        public RecarKernel1CInterop()
        {
            NumberRecognized += OnNumberRecognized;
        }

        public void Init([MarshalAs(UnmanagedType.IDispatch)]
        object pConnection)
        {
            V7Data.V7Object = pConnection;


            V7Data.StatusLine.SetStatusLine("Внешняя компонента RecarKernel1CInterop загружена.");
            // The host's asynchronous event buffer is set to hold up to 100 events.
            V7Data.AsyncEvent.SetEventBufferDepth(100);
        }

        public void Done()
        {
            Dispose();
            NumberRecognized -= OnNumberRecognized;
            V7Data.StatusLine.SetStatusLine("Внешняя компонента RecarKernel1CInterop выгружена.");
        }

		public void GetInfo([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
							ref object[] info)
		{
			info.SetValue("2000", 0);
		}

		private void OnNumberRecognized(IRecarSolution solution)
		{
		    var message = new List<string>
		                  {
		                      solution.Number,
                              (solution.CameraId + 1).ToString(),
                              solution.ImageFileName,
                              solution.MovementDirection == 0 ? "вниз" : "вверх"
                          };

            V7Data.AsyncEvent.ExternalEvent("Core", "Распознан номер", String.Join("\r\n", message.ToArray()));
            V7Data.StatusLine.SetStatusLine("Определен номер: " + solution.Number + ".");
        }
    }
}
