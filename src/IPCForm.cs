/*
 * Exchanges fixed-layout messages with another window through WM_COPYDATA, using a single form as
 * its window. On creation it resolves the window to send to, using the Excel main window and
 * ExcelControl.ReadMXLFile. SendData packs a number, two window handles and four strings into
 * MyStruct and sends them synchronously to that target. Incoming WM_COPYDATA whose payload size
 * matches MyStruct is unpacked in WndProc, records its address through SetFuncInfo, and is
 * dispatched by message number to OnPTAG, OnOTAG or OnITEXT.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace ZALTANIA
{
    public class IPCForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shared instance created by GetInstance, whose window handle is passed as the sender in
        /// SendData.
        /// </summary>
        public static IPCForm MyIPCForm;
        internal IntPtr ParentWnd = System.IntPtr.Zero;
        internal IntPtr TargetWnd = System.IntPtr.Zero;

        /// <summary>
        /// Both sides must agree on this layout byte for byte, since WndProc accepts only payloads
        /// whose size equals Marshal.SizeOf of this struct. CharSet.Auto means Unicode on Windows,
        /// so each 512-character string is an inline 1024-byte buffer, and the whole struct is 12 +
        /// 4 × 1024 = 4108 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MyStruct
        {
            public int nNumber;
            /// <summary>
            /// Window handles travel as 32-bit ints, and ToInt32 in SendData throws
            /// OverflowException if a handle value exceeds that range.
            /// </summary>
            public int hParentDALVITIXWnd;
            public int hExcelWnd;

            /// <summary>
            /// ByValTStr truncates longer strings when marshalling, keeping at most 511 characters
            /// plus the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string strMessage1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string strMessage2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string strMessage3;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string strMessageAddress;
        };

        private IPCForm()
        {
            InitializeComponent();

            // ParentWnd is looked up only while ExcelControl has no stored Excel handle. Otherwise
            // it stays Zero, and Zero is what ReadMXLFile receives.
            if (ExcelControl.ExcelHwnd == System.IntPtr.Zero)
            {
                // 활성화된 XL 창 찾기
                ParentWnd = Utility.Win32API.FindWindow("XLMAIN", null);
            }
            // When ParentDALVITIXProgramHwnd is already set, TargetWnd stays Zero, and SendData
            // then sends nothing.
            if (ExcelControl.ParentDALVITIXProgramHwnd == System.IntPtr.Zero)
            {
                TargetWnd = ExcelControl.GetInstance().ReadMXLFile(ParentWnd);
            }
        }

        /// <summary>
        /// Creates the form on the first call, which also resolves TargetWnd, and later calls
        /// return the same form without recomputing it.
        /// </summary>
        public static IPCForm GetInstance()
        {
            if (MyIPCForm == null)
            {
                MyIPCForm = new IPCForm();
            }
            return MyIPCForm;
        }

        // 중요 : NORBEVIA ipc 에 관한 코드 조각                         
        protected override void WndProc(ref Message m)
        {            
            if (m.Msg == Utility.Win32API.WM_COPYDATA)				                // 소켓 통신 TEXT와 유사한 구조
            {
                Utility.Win32API.COPYDATASTRUCT st =
                    (Utility.Win32API.COPYDATASTRUCT)m.GetLParam(typeof(Utility.Win32API.COPYDATASTRUCT));

                // cbData must equal the struct size exactly, so messages of any other size are
                // passed on without being decoded.
                if (st.cbData == Marshal.SizeOf(typeof(MyStruct)))		            // 문자열만 제대로 전송된 경우에 대한 판별
                {
                    // lpData belongs to the sender and is valid only while this message is being
                    // handled, so the struct is copied out here.
                    MyStruct scData =
                        (MyStruct)Marshal.PtrToStructure(st.lpData, typeof(MyStruct));

                    int MsgNum = scData.nNumber;

                    // SetFuncInfo is called before the dispatch below and for every message
                    // number, including numbers that no branch handles.
                    if (scData.strMessageAddress != null && scData.strMessageAddress.Length > 0)
                    {
                        ExcelControl.GetInstance().SetFuncInfo(scData.strMessageAddress, MsgNum);
                    }

                    // 반력, 지진하중 조합설정 등가정적해석 Ptag생성
                    if (MsgNum == ExcelControl.DALVITIX_MSG_PTAG)
                    {
                        ExcelControl.GetInstance().OnPTAG(
                            scData.strMessage1, scData.strMessage2);
                    }
                    // 하중조합 및 조합표 OTAG 생성
                    else if (MsgNum == ExcelControl.DALVITIX_MSG_OTAG)
                    {
                        ExcelControl.GetInstance().OnOTAG(
                                           scData.strMessage1, scData.strMessage2, scData.strMessage3);
                    }
                    // 텍스트 파일 생성
                    else if (MsgNum == ExcelControl.DALVITIX_MSG_ITEXT)
                    {
                        ExcelControl.GetInstance().OnITEXT(
                                           scData.strMessage1, scData.strMessage2, scData.strMessage3);
                    }
                }
            }
            // Every message, including a decoded WM_COPYDATA, still goes to the base handler.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Does nothing, silently, when no target window was resolved.
        /// </summary>
        public void SendData(int nMSG, string strArgs1, string strArgs2, string strArgs3, string strAddress)
        {
            if (TargetWnd == System.IntPtr.Zero)
            {
                return;
            }

            MyStruct scData;

            scData.nNumber = nMSG;
            scData.hExcelWnd = ExcelControl.ExcelHwnd.ToInt32();

            scData.hParentDALVITIXWnd = ExcelControl.ParentDALVITIXProgramHwnd.ToInt32();

            scData.strMessage1 = strArgs1;
            scData.strMessage2 = strArgs2;
            scData.strMessage3 = strArgs3;
            scData.strMessageAddress = strAddress;

            // 구조체 메모리 할당
            IntPtr ptrCopyData = Marshal.AllocHGlobal(Marshal.SizeOf(scData));
            Marshal.StructureToPtr(scData, ptrCopyData, true);

            // 구조체를 복사데이터 구조체에 저장
            Utility.Win32API.COPYDATASTRUCT cds = default(Utility.Win32API.COPYDATASTRUCT);
            // cbData uses the same Marshal.SizeOf that WndProc compares against, so a receiver
            // with this struct definition accepts the message.
            cds.cbData = Marshal.SizeOf(scData);
            cds.lpData = ptrCopyData;

            // SendMessage blocks until the target has processed WM_COPYDATA, which is why the
            // buffer can be freed right after it returns. this.Handle names this form as the
            // sender.
            Utility.Win32API.SendMessage(TargetWnd, Utility.Win32API.WM_COPYDATA, this.Handle, ref cds);
            // A nonzero last error is only written to the console, and the buffer is freed either
            // way.
            int errCode = Marshal.GetLastWin32Error();
            if (errCode != 0)
            {
                Console.Write(string.Format("SendMessage failed w/err 0x{0:X}, this Handle : {1}, Target Handle : {2}", errCode, this.Handle, TargetWnd));
            }

            Marshal.FreeHGlobal(ptrCopyData);           // Free the HGlobal
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout of a small form with no minimize or maximize box and fixed
        /// window text.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IPCForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(104, 65);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IPCForm";
            this.ShowIcon = false;
            this.Text = "NORBEVIA_VSTO_IPC";
            this.ResumeLayout(false);
        }
    }
}
