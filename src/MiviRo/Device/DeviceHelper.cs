/*
 * Gets a per-application device identifier from the Windows CE platform. GetDeviceID packs the
 * application string into bytes, hands it to the native GetDeviceUniqueID call with a 20-byte
 * output buffer, and returns that buffer as hex text.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MiviRo.Device {
    public class DeviceHelper {
        [DllImport("coredll.dll")]
        private extern static int GetDeviceUniqueID(
            [In, Out] byte[] appdata,
            int cbApplicationData,
            int dwDeviceIDVersion,
            [In, Out] byte[] deviceIDOutput,
            out uint pcbDeviceIDOutput
        );
        public static string GetDeviceID(string AppString) {
            // Each UTF-16 char is cast to a byte, so only its low 8 bits reach the native call; an
            // empty string gives a zero-length buffer.
            byte[] appData = new byte[AppString.Length];
            for (int i = 0; i < AppString.Length; i++)
                appData[i] = (byte)AppString[i];

            int cbApplicationData = appData.Length;
            byte[] deviceOutput = new byte[20];
            uint pcbDeviceIDOutput = 20;

            GetDeviceUniqueID(appData, cbApplicationData, 1, deviceOutput, out pcbDeviceIDOutput);

            StringBuilder strHexString = new StringBuilder();
            // Every one of the 20 bytes becomes two lowercase hex digits, so the result is always
            // 40 characters.
            for (int i = 0; i < deviceOutput.Length; i++) {
                strHexString.Append(String.Format("{0:x2}", deviceOutput[i]));
            }
            return strHexString.ToString();
        }
    }
}
