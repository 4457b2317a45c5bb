/*
 * Drives a reader device through one transport and three protocol objects, and is exposed as a
 * COM-visible control. The transport, held in ADSio, is serial, network or USB. Each public
 * command makes the same round trip: CheckConnect clears the receive buffers and marks the result
 * as a receive timeout, a packet goes out through one protocol object, and Delay polls the shared
 * mCommRtn every 10 ms. The RxRspParsed handlers send each parsed response to __aParseRsp,
 * __rParseRsp or __pParseRsp according to Type, and these fill RecvBytes and RecvString and set
 * mCommRtn, which ends the wait. Connect must run first so that the transport exists and Type has
 * handed it to the protocol objects. Reading device information can change Type by itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using SOLRINIX.Device;
using SOLRINIX.Device.Reader.Active;
using SOLRINIX.Device.Reader.Passive;

namespace SOLRINIX
{
    /// <summary>
    /// COM clients find this class by the fixed class id and prog id, so changing either breaks
    /// clients already registered against them.
    /// </summary>
    [Guid("A5A8D8EA-6C5F-4394-8695-7BC38D2AA51F"),
    ComVisible(true), ProgId("LantaVex"), ClassInterface(ClassInterfaceType.None)]
    public class LantaVex : ActiveXControl
    {
        #region 设置
        /// <summary>
        /// ConnectLocal opens whatever mHostOrCom and mBaudOrPort hold. Connect overwrites both,
        /// and for USB it replaces them with a fixed device name and 0.
        /// </summary>
        string mHostOrCom = "COM1";       //连接地址   IP   Com
        int mBaudOrPort = 9600;           //连接端口   波特率
        /// <summary>
        /// Forwards the transport's connect status to subscribers of StatusConnected. Connect
        /// attaches this handler to each new transport it builds, except when the text picks no
        /// transport.
        /// </summary>
        public void mStatusConnected(object sender, ConnectEventArg e)
        {
            if (StatusConnected != null)
            {
                StatusConnected(sender, e);
            }
        }
        private void aRcp_RxRspParsed(object sender, ProtocolEventArg e)
        {
            // The public RxRspParsed event is raised, and the response parsed, only for the
            // protocol that matches the current Type: a transport can be wired to more than one.
            if (RxRspParsed != null)
            {
                if (mType == 2) 
                    RxRspParsed(sender, e);
            }
            if (mType == 2)
                __aParseRsp(e.Protocol);
        }
        /// <summary>
        /// Unlike the other two handlers, the passive parser runs for every Type other than 1 and
        /// 2, while the public event is raised only for Type 0. A Type of 3, for example, parses
        /// passive responses without raising RxRspParsed.
        /// </summary>
        private void pRcp_RxRspParsed(object sender, ProtocolEventArg e)
        {
            if (RxRspParsed != null) 
            {
                if (mType == 0) 
                    RxRspParsed(sender, e);
            }
            if (mType != 1 && mType != 2)
                __pParseRsp(e.Protocol);
        }
        private void rRcp_RxRspParsed(object sender, ProtocolEventArg e)
        {
            if (RxRspParsed != null) 
            {
                if (mType == 1) 
                    RxRspParsed(sender, e);
            }
            if (mType == 1)
                __rParseRsp(e.Protocol);
        }
        /// <summary>
        /// The handlers raise these events before this class parses the response, so RxRspParsed
        /// subscribers see a response while mCommRtn still holds its earlier value.
        /// </summary>
        public event EventHandler<ConnectEventArg> StatusConnected;
        public event EventHandler<ProtocolEventArg> RxRspParsed;
        #endregion
        #region 通信接口
        // 设置默认为串口通讯方式
        public ADSio ADSio = new ADCom();
        #endregion
        #region 通讯协议
        /// <summary>
        /// The three protocol objects get the one transport only when Type assigns it. Each one's
        /// responses arrive through its own RxRspParsed handler, which the constructor wires and
        /// Type rewires.
        /// </summary>
        public ADRcp pRcp = new PassiveRcp();
        public ADRcp aRcp = new ActiveRcp();
        public ADRcp rRcp = new Device.Reader.Phychips.PhychipsRcp();
        #endregion

        /// <summary>
        /// Result of the command in progress. CheckConnect resets it to TIMEOUT_RECIVE, the
        /// response parsers overwrite it, and Delay treats SUCCESS, FAIL, OPERATOR and GETSET as
        /// final.
        /// </summary>
        CommRtn mCommRtn = CommRtn.TIMEOUT_RECIVE;        //通信结果
        /// <summary>
        /// Mirrors, as an int, the last code that GetCommRtn returned.
        /// </summary>
        public int FCount = 0;          //标记
        /// <summary>
        /// CheckConnect replaces this with an empty list before each command. The parsers append to
        /// it, and getters hand out a copy made with ToArray.
        /// </summary>
        public List<byte> RecvBytes = new List<byte>();
        /// <summary>
        /// Holds the hex text of the last payload, or the summary text that ParseInformation
        /// builds.
        /// </summary>
        public string RecvString = "";
        /// <summary>
        /// Stays 0xFFFF until an information response or an empty 0xB3 active reply sets it.
        /// </summary>
        public int Address = 0xFFFF;
        public string Version = "";
        public string ReaderMode = "";

        /// <summary>
        /// The handlers are attached here so responses are routed even before Type is set; the Type
        /// setter later removes and re-adds them.
        /// </summary>
        public LantaVex()
        {
            #region 协议对象
            pRcp.RxRspParsed += new EventHandler<ProtocolEventArg>(pRcp_RxRspParsed);
            aRcp.RxRspParsed += new EventHandler<ProtocolEventArg>(aRcp_RxRspParsed);
            rRcp.RxRspParsed += new EventHandler<ProtocolEventArg>(rRcp_RxRspParsed);
            #endregion
        }

        #region 内部工具
        /// <summary>
        /// Replaces RecvString with the hex text of the slice but appends the bytes to RecvBytes,
        /// which only CheckConnect empties. The copy stops at the end of the array: with a 10-byte
        /// array, index 4 and length 8, end becomes 10 and bytes 4 to 9 are added.
        /// </summary>
        void GetRecvData(byte[] iData, int index, int length)
        {
            this.RecvString = ByteBuilder.ByteArrayToHexString(iData, index, length);
            int end = ((index + length) > iData.Length) ? iData.Length : (index + length);
            for (int i = index; i < end; i++)
            {
                this.RecvBytes.Add(iData[i]);
            }
        }
        /// <summary>
        /// Uses the same slice rule as GetRecvData, but appends the hex text as well, so a
        /// multi-packet chip response builds one string and one byte list.
        /// </summary>
        void AppandRecvData(byte[] iData, int index, int length)
        {
            this.RecvString += ByteBuilder.ByteArrayToHexString(iData, index, length);
            int end = ((index + length) > iData.Length) ? iData.Length : (index + length);
            for (int i = index; i < end; i++)
            {
                this.RecvBytes.Add(iData[i]);
            }
        }
        /// <summary>
        /// 设置通信返回值
        /// </summary>
        /// <param name="rtn">协议返回值</param>
        void SetCommRtn(CommRtn rtn)
        {
            this.mCommRtn = rtn;
        }
        /// <summary>
        /// 获得通信返回值
        /// </summary>
        /// <returns>通信返回值</returns>
        int GetCommRtn()
        {
            // Also stores the code in FCount, so FCount matches the value the last public command
            // returned.
            this.FCount = (int)this.mCommRtn;
            return FCount;
        }

        /// <summary>
        /// 通过错误码获得错误说明
        /// </summary>
        /// <param name="state">错误码</param>
        /// <returns>返回通信结果说明</returns>
        public string GetReturnCode(int state)
        {
            // Maps the codes returned by the commands to short English text. Any code not listed,
            // including values outside CommRtn, gives "Other Error".
            switch (state)
            {
                case (int)CommRtn.SUCCESS: return "Comm Succeed";
                case (int)CommRtn.FAIL: return "Comm Fail";
                case (int)CommRtn.OPERATOR: return "Set Succeed";
                case (int)CommRtn.GETSET: return "Get or Set Error";
                case (int)CommRtn.NOREADER: return "Not Connect";
                case (int)CommRtn.GET: return "Get Error";
                case (int)CommRtn.SET: return "Set Error";
                case (int)CommRtn.TIMEOUT_RECIVE: return "Timeout Recive";
                default: return "Other Error";
            }
        }
        /// <summary>
        /// 验证字符内容是否为IP地址格式
        /// </summary>
        /// <param name="input">字符内容</param>
        /// <returns>true:表示IP地址格式</returns>
        public bool IsIPv4(string input)
        {
            // The pattern is anchored at both ends. Each octet allows 0 to 255, and three-digit
            // forms starting with 0 or 1, such as "010", are accepted.
            string pattern = @"^(25[0-5]|2[0-4]\d|[0-1]\d{2}|[1-9]?\d)\.(25[0-5]|2[0-4]\d|[0-1]\d{2}|[1-9]?\d)\.(25[0-5]|2[0-4]\d|[0-1]\d{2}|[1-9]?\d)\.(25[0-5]|2[0-4]\d|[0-1]\d{2}|[1-9]?\d)$";
            Regex regex = new Regex(pattern);
            return regex.IsMatch(input);
        }
        /// <summary>
        /// 读延时状态
        /// </summary>
        /// <param name="count">循环次数</param>
        /// <returns>通信状态</returns>
        int Delay(int count = 20)
        {
            // Waits for a response in 10 ms steps and ends early once a parser sets a final code.
            // A count of 20 waits up to about 200 ms and 50 about 500 ms. Any non-final code left
            // at the end becomes TIMEOUT_RECIVE. mDelay holds count only during the wait and is
            // then restored, so the DelayTime property does not change how long a command waits.
            int tmp = this.mDelay;
            this.mDelay = count;
            int cnt = this.mDelay;
            while (cnt-- > 0)
            {
                Thread.Sleep(10);
                if (mCommRtn == CommRtn.SUCCESS || mCommRtn == CommRtn.FAIL
                    || mCommRtn == CommRtn.OPERATOR || mCommRtn == CommRtn.GETSET)
                {
                    break;
                }
            }
            //延时超时    
            if (mCommRtn != CommRtn.SUCCESS && mCommRtn != CommRtn.FAIL
                && mCommRtn != CommRtn.OPERATOR && mCommRtn != CommRtn.GETSET)
                SetCommRtn(CommRtn.TIMEOUT_RECIVE);
            this.mDelay = tmp;
            return GetCommRtn();
        }
        /// <summary>
        /// 检查连接状态
        /// </summary>
        bool CheckConnect()
        {
            // 初始化接收数据变量
            this.RecvBytes = new List<byte>();
            // Resetting the buffers and the status first means a command never returns data or a
            // final code left over from an earlier one.
            this.RecvString = "";
            // 初始化设备返回状态
            SetCommRtn(CommRtn.TIMEOUT_RECIVE);
            // With no transport, or a closed one, the status becomes NOREADER. Callers return it
            // at once without sending anything.
            if (ADSio == null || !ADSio.bConnected)
            {
                SetCommRtn(CommRtn.NOREADER);
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// 常用应答处理：有数据则保存，无数据为设置成功，否则为读写错误
        /// </summary>
        void ParseCommon(ProtocolStruct iData)
        {
            // iData.Type is the response packet's type field, not this class's Type. A type-0
            // packet with payload stores the payload and gives SUCCESS, a type-0 packet with no
            // payload is an acknowledged set (OPERATOR), and any other packet type gives GETSET.
            if (iData.Length > 0 && iData.Type == 0)
            {
                GetRecvData(iData.Payload, 0, iData.Length);
                SetCommRtn(CommRtn.SUCCESS);
            }
            else if (iData.Type == 0)
                SetCommRtn(CommRtn.OPERATOR);
            else
                SetCommRtn(CommRtn.GETSET);
        }
        /// <summary>
        /// 解析设备信息（模式、版本、地址）
        /// </summary>
        void ParseInformation(ProtocolStruct iData)
        {
            // The payload is read as ASCII at fixed offsets: a mode letter at 18, five version
            // characters at 19 and a five-digit address at 29. It therefore needs at least 34
            // bytes: a shorter one makes Substring throw, and non-digits at 29 make
            // Convert.ToInt32 throw.
            string info = Encoding.ASCII.GetString(iData.Payload, 0, iData.Length);
            pRcp.Mode = info.Substring(18, 1);
            pRcp.Version = info.Substring(19, 5);
            pRcp.Address = Convert.ToInt32(info.Substring(29, 5));
            Address = pRcp.Address;
            Version = pRcp.Version;
            ReaderMode = pRcp.Mode;
            // Byte 17 can add a W or T suffix to ReaderMode only; pRcp.Mode keeps the single
            // letter that the switch below uses.
            if (iData.Payload[17] == 'W')
                ReaderMode += "W";
            if (iData.Payload[17] == 'T')
                ReaderMode += "T";
            // RecvString is replaced by this summary, so after an information request it holds
            // text, not hex.
            RecvString = "Mode :" + ReaderMode + " - Address :" + Address + " - Version :" + Version;
            // Setting Type here rewires the transport while a response is still being handled. A
            // mode of "A" sends later responses to __aParseRsp, "R" sends them to __rParseRsp, and
            // any other letter to the passive parser.
            switch (pRcp.Mode)
            {
                case "R": Type = 1;
                    break;
                case "A": Type = 2;
                    break;
                default: Type = 0;
                    break;
            }
        }
        #endregion

        #region 同步委托和事件
        /// <summary>
        /// The transport is rebuilt only when ADSio is not null. Otherwise ConnectLocal finds no
        /// transport, polls for its full five seconds and returns false.
        /// </summary>
        public virtual bool Connect(string hostOrCom, int baudOrPort, int type=0)
        {
            //类内部的逻辑通过外部直接调用的连接方法进行存放
            mHostOrCom = hostOrCom;
            mBaudOrPort = baudOrPort;
            // The old transport is closed and a new one is built from the text.
            if (ADSio != null)
            {
                if (ADSio.bConnected)
                    ADSio.DisConnect();
                ADSio.StatusConnected -= mStatusConnected;
                ADSio = null;
                // Text that is null or at most two characters long, or a baud or port of 0,
                // selects USB. "COM3" with 9600 picks serial (the match ignores case, so "com3"
                // works too), and a dotted four-number address picks the network transport.
                if (hostOrCom == null || hostOrCom.Length <= 2 || baudOrPort == 0)
                {
                    mHostOrCom = "AD-0811";
                    mBaudOrPort = 0;
                    ADSio = new ADUsb();
                    ADSio.StatusConnected += mStatusConnected;
                }
                else if (IsIPv4(mHostOrCom))
                {
                    ADSio = new ADNet();
                    ADSio.StatusConnected += mStatusConnected;
                }
                else if (mHostOrCom.ToUpper().Contains("COM"))
                {
                    ADSio = new ADCom();
                    ADSio.StatusConnected += mStatusConnected;
                }
                else
                {
                    // A text that picks no transport leaves the default serial one, unopened.
                    ADSio = new ADCom();
                    return false;
                }
            }

            // Type is set after the transport is built because its setter hands the current ADSio
            // to the protocol objects. Setting it earlier would wire in the old or null transport.
            Type = type;
            return ConnectLocal();
        }
        /// <summary>
        /// Starts from NOREADER and reopens the transport with the stored text and number. It then
        /// polls IsConnected every 10 ms, up to 500 times (about 5 seconds), and returns as soon as
        /// it turns true.
        /// </summary>
        protected bool ConnectLocal()
        {
            int i = 500;
            SetCommRtn(CommRtn.NOREADER);
            if (ADSio != null)
            {
                if (ADSio.bConnected)
                    ADSio.DisConnect();
                ADSio.Connect(mHostOrCom, mBaudOrPort);
            }


            while (i-- > 0)
            {
                Thread.Sleep(10);
                if (IsConnected)
                    return IsConnected;
            }
            return IsConnected;
        }
        /// <summary>
        /// Closes the transport but keeps the object, so ConnectLocal or Connect can reopen it.
        /// </summary>
        public void DisConnect()
        {
            ADSio.DisConnect();
        }
        /// <summary>
        /// Any exception while reading the transport, such as one from a null ADSio, reads as not
        /// connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    if (!ADSio.bConnected)
                        return false;
                    else
                        return ADSio.bConnected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        #region 协议公共方法
        /// <summary>
        /// The request packet always comes from PassiveRcp.GetInformation but goes out through the
        /// protocol object for the current Type. A Type outside 0 to 2 sends nothing, and the
        /// 50-step wait ends in TIMEOUT_RECIVE. The out values are written only on SUCCESS, from
        /// the fields that ParseInformation filled.
        /// </summary>
        public int Information(ref int oAddress, ref string oVer, ref string oMode)
        {
            if (!CheckConnect())
                return GetCommRtn();
            switch (Type)
            {
                case 0:
                    pRcp.SendBytePkt(PassiveRcp.GetInformation());
                    break;
                case 1:
                    rRcp.SendBytePkt(PassiveRcp.GetInformation());
                    break;
                case 2:
                    aRcp.SendBytePkt(PassiveRcp.GetInformation());
                    break;
            }
            Delay(50);
            if (mCommRtn == CommRtn.SUCCESS)//获取协议版本号成功
            {
                oAddress = Address;
                oVer = Version;
                oMode = ReaderMode;
            }
            return GetCommRtn();
        }
        #endregion
        #endregion

        #region 有源协议
        /// <summary>
        /// Sets mCommRtn for active-protocol responses by code. Unlisted codes, and 0x82, 0xB0 or
        /// 0xB3 replies that meet none of their conditions, leave TIMEOUT_RECIVE, so the waiting
        /// command times out.
        /// </summary>
        private void __aParseRsp(ProtocolStruct iData)
        {
            switch (iData.Code)
            {
                case 0x82:
                case 0xB0:
                    if (iData.Length > 0 && iData.Type == 0)
                    {
                        ParseInformation(iData);
                        SetCommRtn(CommRtn.SUCCESS);
                    }
                    break;
                case 0x80:
                case 0xA4:
                case 0xB1:
                case 0xB2:
                case 0xB4:
                case 0xB5:
                case 0xB9:
                    ParseCommon(iData);
                    break;
                case 0xB3:
                    if (iData.Length > 0 && iData.Type == 0)
                    {
                        GetRecvData(iData.Payload, 0, iData.Length);
                        SetCommRtn(CommRtn.SUCCESS);
                    }
                    else if (iData.Type == 0)
                    {
                        // The address comes from the packet header, low byte first, because <<
                        // binds tighter than |: header bytes 0x34 and 0x12 give 0x1234, which is
                        // 4660.
                        aRcp.Address = iData.Address[0] | iData.Address[1] << 8;
                        Address = iData.Address[0] | iData.Address[1] << 8;
                        SetCommRtn(CommRtn.OPERATOR);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sends a raw packet through the active protocol and waits up to 20 steps. The reply is
        /// parsed only while Type is 2.
        /// </summary>
        public int aSend(byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            aRcp.SendBytePkt(iData);
            Delay(20);
            return GetCommRtn();
        }
        /// <summary>
        /// The 18-byte default config is overwritten from index 0 by iData. A short array changes
        /// only the leading bytes, null sends the defaults, and more than 18 bytes throws
        /// IndexOutOfRangeException before the connection is checked.
        /// </summary>
        public int aSetConfig(byte[] iData)
        {
            byte[] config = new byte[] { 0, 1, 1, 0, 1, 0, 30, 10, 15, 4, 0, 0, 0, 0, 0, 1, 0, 0 };
            if (iData != null)
            {
                for (int i = 0; i < iData.Length; i++)
                    config[i] = iData[i];
            }
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SetConfig(aRcp, config);
            Delay(20);
            return GetCommRtn();
        }
        /// <summary>
        /// Getters here write oData only on SUCCESS; otherwise the caller's array is left as it
        /// was.
        /// </summary>
        public int aGetConfig(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetConfig(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        /// <summary>
        /// Uses the same overlay rule as aSetConfig with a 27-byte default, so iData may hold at
        /// most 27 bytes.
        /// </summary>
        public int aSetSenior(byte[] iData)
        {
            byte[] senior = new byte[] { 4, 0, 0, 0, 0, 1, 0, 115, 96, 0, 3, 100, 0, 0, 0, 0, 0, 0, 0, 0, 255, 255, 255, 255, 0, 0, 0 };
            if (iData != null)
            {
                for (int i = 0; i < iData.Length; i++)
                    senior[i] = iData[i];
            }
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SetSenior(aRcp, senior);
            Delay(20);
            return GetCommRtn();
        }
        public int aGetSenior(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetSenior(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int aSetAddress(int iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SetAddress(aRcp, iData);
            Delay(20);
            return GetCommRtn();
        }
        /// <summary>
        /// oData is taken from the Address field, not from RecvBytes, and only when the status is
        /// SUCCESS.
        /// </summary>
        public int aGetAddress(ref int oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetAddress(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = Address;
            return GetCommRtn();
        }
        public int aReset()
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.Reset(aRcp);
            Delay(20);
            return GetCommRtn();
        }
        public int aGetCardSingle(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetCardSingle(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int aGetCardMult(byte iMaxCount, ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetCardMult(aRcp, iMaxCount);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        /// <summary>
        /// Card ids shorter than four bytes are refused with SET before anything is sent. The check
        /// runs before CheckConnect, so RecvBytes and RecvString still hold the previous command's
        /// data. A null iCard throws NullReferenceException.
        /// </summary>
        public int aSetCard(byte[] iCard, byte[] iPara)
        {
            if (iCard.Length < 4)
            {
                SetCommRtn(CommRtn.SET);
                return GetCommRtn();
            }
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SetCard(aRcp, iCard, iPara);
            Delay(20);
            return GetCommRtn();
        }
        public int aSetCardPara(byte[] iPara)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SetCardPara(aRcp, iPara);
            Delay(20);
            return GetCommRtn();
        }
        /// <summary>
        /// This overload requires the same four-byte card id as aSetCard, while the one above it
        /// sends parameters only.
        /// </summary>
        public int aSetCardPara(byte[] iCard, byte[] iPara)
        {
            if (iCard.Length < 4)
            {
                SetCommRtn(CommRtn.SET);
                return GetCommRtn();
            }
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SetCardPara(aRcp, iCard, iPara);
            Delay(20);
            return GetCommRtn();
        }
        public int aGetCardPara(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetCardPara(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int aGetCardPara(byte iData, ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetCardPara(aRcp, iData);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int aSearchCard(byte[] iCard)
        {
            if (iCard.Length < 4)
            {
                SetCommRtn(CommRtn.SET);
                return GetCommRtn();
            }
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SearchCard(aRcp, iCard);
            Delay(20);
            return GetCommRtn();
        }
        public int aSetCardData(byte[] iCard, byte iStart, byte iLength, byte[] iData)
        {
            if (iCard.Length < 4)
            {
                SetCommRtn(CommRtn.SET);
                return GetCommRtn();
            }
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SetCardData(aRcp, iCard, iStart, iLength, iData);
            Delay(20);
            return GetCommRtn();
        }
        public int aGetCardData(byte[] iCard, byte iStart, byte iLength, ref byte[] oData)
        {
            if (iCard.Length < 4)
            {
                SetCommRtn(CommRtn.SET);
                return GetCommRtn();
            }
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetCardData(aRcp, iCard, iStart, iLength);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int aSetTcpip(byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.SetTcpip(aRcp, iData);
            Delay(20);
            return GetCommRtn();
        }
        public int aGetTcpip(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.GetTcpip(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int aRemote(byte iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            ActiveCommand.Remote(aRcp, iData);
            Delay(20);
            return GetCommRtn();
        }
        #endregion

        #region 芯片协议
        /// <summary>
        /// Unlike the other two parsers, an unlisted code here sets GETSET, so an unexpected chip
        /// response ends the wait at once instead of timing out. Codes 0x08, 0xB1 and 0xB3 are
        /// ignored and leave the status as it is.
        /// </summary>
        private void __rParseRsp(ProtocolStruct iData)
        {
            switch (iData.Code)
            {
                case 0x82:
                    if (iData.Length > 0 && iData.Type == 0)
                    {
                        ParseInformation(iData);
                        SetCommRtn(CommRtn.SUCCESS);
                    }
                    break;
                case 0x22:
                case 0x27:
                case 0x29:
                case 0x36:
                case 0x46:
                case 0x65:
                    // 多包应答，数据追加
                    if (iData.Length > 0 && iData.Type == 0)
                    {
                        // Each packet is appended and sets SUCCESS, which lets Delay stop at its
                        // next 10 ms check. The caller then copies whatever packets RecvBytes
                        // holds at that moment.
                        AppandRecvData(iData.Payload, 0, iData.Length);
                        SetCommRtn(CommRtn.SUCCESS);
                    }
                    else if (iData.Type == 0)
                        SetCommRtn(CommRtn.OPERATOR);
                    else
                        SetCommRtn(CommRtn.GETSET);
                    break;
                case 0x06:
                case 0x07:
                case 0x11:
                case 0x12:
                case 0x13:
                case 0x14:
                case 0x15:
                case 0x16:
                case 0x30:
                case 0x31:
                case 0x32:
                case 0x33:
                case 0xB7:
                case 0xC5:
                case 0xC6:
                case 0xE1:
                case 0xE2:
                case 0xE3:
                case 0xE4:
                case 0xEF:
                    ParseCommon(iData);
                    break;
                case 0x0B:
                case 0x0D:
                case 0x34:
                case 0x35:
                case 0xD4:
                    // These codes succeed only with payload in a type-0 packet; anything else
                    // leaves TIMEOUT_RECIVE until the wait ends.
                    if (iData.Length > 0 && iData.Type == 0)
                    {
                        GetRecvData(iData.Payload, 0, iData.Length);
                        SetCommRtn(CommRtn.SUCCESS);
                    }
                    break;
                case 0xE7:
                case 0xE8:
                case 0xE9:
                case 0xEA:
                    // The packet type is not checked here: any payload counts as SUCCESS, and an
                    // empty packet changes nothing.
                    if (iData.Length > 0)
                    {
                        GetRecvData(iData.Payload, 0, iData.Length);
                        SetCommRtn(CommRtn.SUCCESS);
                    }
                    break;
                case 0x08:
                case 0xB1:
                case 0xB3:
                    break;
                default:
                    SetCommRtn(CommRtn.GETSET);
                    break;
            }
        }
        /// <summary>
        /// Sends a raw packet through the chip protocol. The reply is parsed only while Type is 1.
        /// </summary>
        public int rSend(byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            rRcp.SendBytePkt(iData);
            Delay(20);
            return GetCommRtn();
        }
        public int rSetConfig(byte[] iData)
        {
            // Uses the same overlay as aSetConfig with a 20-byte default. The overlay runs before
            // CheckConnect, so more than 20 bytes throws before the connection is checked.
            byte[] config = new byte[] { 1, 0, 2, 30, 10, 15, 1, 10, 1, 1, 0, 0, 0, 2, 0, 6, 0, 0, 0, 0 };
            if (iData != null)
            {
                for (int i = 0; i < iData.Length; i++)
                    config[i] = iData[i];
            }
            if (!CheckConnect())
                return GetCommRtn();
            // The packet is built by hand as a set of code 0xE1, and the get variant below as a get
            // with no payload. The reply is then handled in the 0xE1 branch of __rParseRsp.
            rRcp.SendBytePkt(rRcp.BuildCmdPacketByte(rRcp.Address, ADRcp.TYPE_SET, 0xE1, config));
            Delay(20);
            return GetCommRtn();
        }
        public int rGetConfig(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            rRcp.SendBytePkt(rRcp.BuildCmdPacketByte(rRcp.Address, ADRcp.TYPE_GET, 0xE1, null));
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        #endregion

        #region 无源协议
        /// <summary>
        /// A 0x82 reply with payload keeps the raw bytes in RecvBytes, then lets ParseInformation
        /// replace RecvString with its summary. An empty type-0 0x82 reply sends the information
        /// request again through pRcp and leaves the status unchanged, so the wait goes on.
        /// Unlisted codes change nothing.
        /// </summary>
        private void __pParseRsp(ProtocolStruct iData)
        {
            switch (iData.Code)
            {
                case 0x82:
                    if (iData.Length > 0 && iData.Type == 0)
                    {
                        GetRecvData(iData.Payload, 0, iData.Length);
                        ParseInformation(iData);
                        SetCommRtn(CommRtn.SUCCESS);
                    }
                    else if (iData.Type == 0)
                        PassiveCommand.GetInformation(pRcp);
                    break;
                case 0x01:
                case 0x02:
                case 0x10:
                case 0x12:
                case 0x81:
                case 0x83:
                case 0xB9:
                    ParseCommon(iData);
                    break;
                // These codes carry no data: a type-0 packet gives OPERATOR and any other packet
                // type gives GETSET.
                case 0x30:
                case 0x8D:
                case 0x8F:
                case 0xBB:
                    if (iData.Type == 0)
                        SetCommRtn(CommRtn.OPERATOR);
                    else
                        SetCommRtn(CommRtn.GETSET);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The reply is parsed for every Type other than 1 and 2.
        /// </summary>
        public int pSend(byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            pRcp.SendBytePkt(iData);
            Delay(20);
            return GetCommRtn();
        }
        public int pSetConfig(byte[] iData)
        {
            // Here CheckConnect runs before the 28-byte default is overlaid. More than 28 bytes in
            // iData throws IndexOutOfRangeException.
            if (!CheckConnect())
                return GetCommRtn();
            byte[] config = new byte[] { 30, 1, 110, 84, 93, 102, 111, 120, 130, 2, 10, 0, 1, 0, 30, 10, 15, 1, 16, 1, 1, 2, 0, 2, 0, 0, 0, 32 };
            if (iData != null)
            {
                for (int i = 0; i < iData.Length; i++)
                    config[i] = iData[i];
            }
            PassiveCommand.SetConfig(pRcp, config);
            Delay(20);
            return GetCommRtn();
        }
        public int pGetConfig(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.GetConfig(pRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pSetAddress(int iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            // This command and the system commands below go through aRcp, not pRcp. Under the
            // default Type the setter gives aRcp the same transport as pRcp.
            PassiveCommand.SetAddress(aRcp, iData);
            Delay(20);
            return GetCommRtn();
        }
        public int pReset()
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.Reset(aRcp);
            Delay(20);
            return GetCommRtn();
        }
        public int pInitSyris(byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            // At least nine bytes are required. Unlike the active card checks, this one follows
            // CheckConnect, so a short array leaves emptied buffers and SET.
            if (iData.Length < 9)
            {
                SetCommRtn(CommRtn.SET);
                return GetCommRtn();
            }
            PassiveCommand.InitSyris(aRcp, iData);
            Delay(20);
            return GetCommRtn();
        }
        public int pIdentify6C(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.Identify6C(pRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pIdentify6CMult(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.Identify6CMult(pRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pRead6C(int iMem, int iStartWord, int iLengthWord, ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            // The int arguments are cast to byte and wrap without error: 260 becomes 4 and -1
            // becomes 255.
            PassiveCommand.Read6C(pRcp, (byte)iMem, (byte)iStartWord, (byte)iLengthWord);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pWrite6C(int iMem, int iStartWord, int iLengthWord, string iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            // ByteBuilder.HexStringToByteArray turns the hex text into bytes; the byte-array
            // overload below sends iData as given.
            byte[] data = ByteBuilder.HexStringToByteArray(iData);
            PassiveCommand.Write6C(pRcp, (byte)iMem, (byte)iStartWord, (byte)iLengthWord, data);
            Delay(20);
            return GetCommRtn();
        }
        public int pWrite6C(int iMem, int iStartWord, int iLengthWord, byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.Write6C(pRcp, (byte)iMem, (byte)iStartWord, (byte)iLengthWord, iData);
            Delay(20);
            return GetCommRtn();
        }
        public int pIdentify6B(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.Identify6B(pRcp);
            // The 6B commands wait 50 steps, about 500 ms, instead of the 20 steps used by the 6C
            // commands.
            Delay(50);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pRead6B(int iStart, int iLength, ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.Read6B(pRcp, (byte)iStart, (byte)iLength);
            Delay(50);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pWrite6B(int iStart, int iLength, string iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            byte[] data = ByteBuilder.HexStringToByteArray(iData);
            PassiveCommand.Write6B(pRcp, (byte)iStart, (byte)iLength, data);
            Delay(50);
            return GetCommRtn();
        }
        public int pWrite6B(int iStart, int iLength, byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.Write6B(pRcp, (byte)iStart, (byte)iLength, iData);
            Delay(50);
            return GetCommRtn();
        }
        public int pGetTcpip(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.GetTcpip(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pSetTcpip(byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.SetTcpip(aRcp, iData);
            Delay(20);
            return GetCommRtn();
        }
        public int pExitProgarm()
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.ExitProgarm(aRcp);
            Delay(20);
            return GetCommRtn();
        }
        public int pSetProgarm()
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.SetProgarm(aRcp);
            Delay(20);
            return GetCommRtn();
        }
        public int pSetKeyboard()
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.SetKeyboard(aRcp);
            Delay(20);
            return GetCommRtn();
        }
        public int pSetOutCard(byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            // Arrays shorter than three bytes are refused with SET after the connection check,
            // without sending.
            if (iData.Length < 3)
            {
                SetCommRtn(CommRtn.SET);
                return GetCommRtn();
            }
            PassiveCommand.SetOutCard(aRcp, iData);
            Delay(20);
            return GetCommRtn();
        }
        public int pGetOutCard(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.GetOutCard(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pRemote(byte iPosition, byte iAction)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.Remote(aRcp, iPosition, iAction);
            Delay(20);
            return GetCommRtn();
        }
        public int pGetTime(ref byte[] oData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            PassiveCommand.GetTime(aRcp);
            Delay(20);
            if (mCommRtn == CommRtn.SUCCESS)
                oData = RecvBytes.ToArray();
            return GetCommRtn();
        }
        public int pSetTime(byte[] iData)
        {
            if (!CheckConnect())
                return GetCommRtn();
            // At least seven bytes are required, or SET is returned without sending.
            if (iData.Length < 7)
            {
                SetCommRtn(CommRtn.SET);
                return GetCommRtn();
            }
            PassiveCommand.SetTime(aRcp, iData);
            Delay(20);
            return GetCommRtn();
        }
        #endregion

        /// <summary>
        /// Read and written through DelayTime. Delay swaps in its own count during a wait and
        /// restores this value afterwards.
        /// </summary>
        private int mDelay = 20;             //延时时间
        public int DelayTime
        {
            get { return this.mDelay; }
            set { this.mDelay = value; }
        }
        private int mType = 0;               // 选择Type主要是为了在设备对象上挂不同的事件【特殊关系】
        /// <summary>
        /// Setting Type removes and re-adds all three handlers, so each stays attached only once
        /// however often Type is set. Removal works with a new delegate because delegates compare
        /// equal by target and method. The empty catch blocks swallow any exception raised during
        /// the rewiring.
        /// </summary>
        public int Type
        {
            get { return this.mType; }
            set
            {
                this.mType = value;
                try
                {
                    pRcp.RxRspParsed -= new EventHandler<ProtocolEventArg>(pRcp_RxRspParsed);
                    aRcp.RxRspParsed -= new EventHandler<ProtocolEventArg>(aRcp_RxRspParsed);
                    rRcp.RxRspParsed -= new EventHandler<ProtocolEventArg>(rRcp_RxRspParsed);
                }
                catch { }

                // The protocol object for the chosen type gets the current transport: 1 is the chip
                // protocol, 2 the active one, and anything else the passive one, whose system
                // commands go out through aRcp, so aRcp gets it too. The others keep their Sio.
                switch (mType)
                {
                    case 1: rRcp.Sio = ADSio;
                        break;
                    case 2: aRcp.Sio = ADSio;
                        break;
                    default: pRcp.Sio = ADSio;
                        aRcp.Sio = ADSio;
                        break;
                }
                try
                {
                    pRcp.RxRspParsed += new EventHandler<ProtocolEventArg>(pRcp_RxRspParsed);
                    aRcp.RxRspParsed += new EventHandler<ProtocolEventArg>(aRcp_RxRspParsed);
                    rRcp.RxRspParsed += new EventHandler<ProtocolEventArg>(rRcp_RxRspParsed);
                }
                catch { }
            }
        }
        /// <summary>
        /// Reports the transport kind from its runtime type: 0 for serial, 1 for network, 2 for
        /// USB, and 0 for any other type. A null ADSio throws NullReferenceException.
        /// </summary>
        public int Mode
        {
            get
            {
                if (ADSio.GetType().ToString() == typeof(ADCom).ToString())
                    return 0;
                else if (ADSio.GetType().ToString() == typeof(ADNet).ToString())
                    return 1;
                else if (ADSio.GetType().ToString() == typeof(ADUsb).ToString())
                    return 2;
                return 0;
            }
        }
    }
}
