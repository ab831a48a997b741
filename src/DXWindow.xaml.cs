using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NorneRix.Device;
using System.Windows.Controls;
using NorneRix.LIB;
using NorneRix.Settings;
using NorneRix.Entities;

namespace NorneRix {
    /// <summary>
    /// DXWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DXWindow : ThemedWindow {

        #region Init
        DispatcherTimer _t = null;
        EasySocketX.EasySocketXX _socket = null;
        List<Thread> thList = new List<Thread>();
        Thread _thDBInsert = null;

        List<string> _arrConnectedDeviceIP = new List<string>();
        List<string> _arrConnectedDevicePort = new List<string>();
        List<ucDevice_Items> _arrConnectedDeviceItems = new List<ucDevice_Items>();
        string _recvPacket = string.Empty;
        DateTime _countResetDay; // 수량을 마지막으로 0으로 만든 날


        public DXWindow() {
            InitializeComponent();
            SetTimer();
            SetSocket();
            SetThread();
            SetDatabase();

            this.Closed += DXWindow_Closed;

            ServerStart();

            Env.ReadCSV();
        }

        private void DXWindow_Closed(object sender, EventArgs e) {
            try {
                if (_t.IsEnabled)
                    _t.Stop();
                if (_socket.ServerActive)
                    _socket.ServerActive = false;
                if (thList.Any(th => th.IsAlive)) {
                    for (int i = 0; i < thList.Count; i++)
                        thList[i].Interrupt();
                }

                _t = null;
                _socket = null;
            }
            catch { }
        }

        private void SetDatabase() {
            try {
                DBMssql.setConString(TcpKey.DB_PWD, TcpKey.DB_ID, TcpKey.DB_Name, $"{TcpKey.DB_IP},{TcpKey.DB_Port}");
            }
            catch { }
        }

        private void SetSocket() {
            try {
                _socket = new EasySocketX.EasySocketXX();
                _socket.Port = 10004;
                _socket.OnSConnect += _socket_OnSConnect;
                _socket.OnSConnected += _socket_OnSConnected;
                _socket.OnSDisconnect += _socket_OnSDisconnect;
                _socket.OnSDataReceiveString += _socket_OnSDataReceiveString;
            }
            catch { }
        }

        private void SetTimer() {
            _t = new DispatcherTimer();
            _t.Interval = new TimeSpan(0, 0, 1);
            _t.Tick += new EventHandler((s,e) => {
                try {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        lbDate.Content = DateTime.Now.ToString("yyyy년 MM월 dd일");
                        lbTime.Content = DateTime.Now.ToString("HH:mm:ss");
                    }));

                    if (DateTime.Now.ToString("HH:mm") == "08:00" && _countResetDay != DateTime.Today) {
                        _countResetDay = DateTime.Today;
                        this.Dispatcher.BeginInvoke(new Action(() => {
                            for (int i = 0; i < _arrConnectedDeviceItems.Count; i++)
                                _arrConnectedDeviceItems[i].lbCount.Content = "0";
                        }));
                    }
                    if (DateTime.Now.Second == 0) {
                        Env.ReadCSV();
                    }

                    /*테스트용*/
#if DEBUG
                    try {
                        if (DateTime.Now.ToString("mmss") == "3000" || DateTime.Now.ToString("mmss") == "0000") {
                            RecvPacket pd = new RecvPacket();
                            pd.mc_ip = "192.168.0.161";
                            pd.wo_cnt = 1;
                            pd.wo_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            lock (_arrPacket) _arrPacket.Add(pd);

                            RecvPacket pd1 = new RecvPacket();
                            pd1.mc_ip = "192.168.0.162";
                            pd1.wo_cnt = 1;
                            pd1.wo_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            lock (_arrPacket) _arrPacket.Add(pd1);
                        }
                    }
                    catch { }
#endif
                }
                catch(Exception ex) {
                    systemLog.Write(LogType.Error, $"타이머에 문제가 발생하여 재실행합니다. Error: {ex.Message}");
                    _t.Stop();
                    _t.Start();
                }
            });
            _t.Start();
        }

        short[] _run;
        short[] _emergency;
        RecvPacket[] _fanucArr;
        
        bool flag = true;
        bool isRunning = false;
        private void SetThread() {
            try {
                _thDBInsert = new Thread(new ThreadStart(Run)) { IsBackground = true };
                _run = new short[TcpKey.FANUC_Count];
                _emergency = new short[TcpKey.FANUC_Count];
                _fanucArr = new RecvPacket[TcpKey.FANUC_Count];
                for (int i = 0; i < TcpKey.FANUC_Count; i++) {
                    _run[i] = -1;
                    _emergency[i] = -1;
                    _fanucArr[i] = new RecvPacket() { wo_cnt = 999 };
                    Thread th = new Thread(new ParameterizedThreadStart(o => {
                        try { RunFANUC(o); }
                        catch (ThreadInterruptedException) { } // 종료 시 Interrupt로 멈춤
                    })) { IsBackground = true };
                    thList.Add(th);
                }
            }
            catch { }
        }

        #endregion

        #region TCP Socket Events

        private void _socket_OnSConnect(string LocalName, string PeerIP, string PeerPort, string IP, string Port, ref bool Connected, ref string SaveDataID, ref int UserDataSize) {
            try {
                SaveDataID = $"{PeerIP},{PeerPort}";
            }
            catch(Exception ex) { systemLog.Write(LogType.Error, $"Exception: {ex.Message}"); }
        }

        private void _socket_OnSConnected(string DataID, string LocalName, string PeerIP, string PeerPort, string IP, string Port, int UserDataSize, int UserDataPoint) {

            try {
                for (short i = 0; i < _arrConnectedDeviceIP.Count; i++) {
                    if (_arrConnectedDeviceIP[i] == PeerIP) {
                        int rt = _socket.SDisconnectID($"{_arrConnectedDeviceIP[i]},{_arrConnectedDevicePort[i]}");
                        if (rt == 1)
                            break;
                    }
                }

                ucDevice_Items item = new ucDevice_Items();
                item.lbNo.Content = _arrConnectedDeviceIP.Count.ToString();
                item.lbIP.Content = PeerIP;
                item.lbDateTime.Content = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                _arrConnectedDeviceIP.Add(PeerIP);
                _arrConnectedDevicePort.Add(PeerPort);
                _arrConnectedDeviceItems.Add(item);
                sp_devicelist.Children.Add(item);

                SortDeviceItems();
                systemLog.Write(LogType.System, $"{PeerIP}:{PeerPort} is connected!");
            }
            catch (Exception ex) {
                systemLog.Write(LogType.Error, $"Exception: {ex.Message}");
            }
        }

        private void _socket_OnSDisconnect(string DataID, string LocalName, string PeerIP, string PeerPort, string IP, string Port, int UserDataSize, int UserDataPoint) {
            try {                
                try {
                    for (short i = 0; i < _arrConnectedDeviceItems.Count; i++) {
                        if (_arrConnectedDeviceItems[i].lbIP.Content.ToString() == PeerIP) {
                            sp_devicelist.Children.Remove(_arrConnectedDeviceItems[i]);
                            _arrConnectedDeviceIP.RemoveAt(i);
                            _arrConnectedDevicePort.RemoveAt(i);
                            _arrConnectedDeviceItems.RemoveAt(i);
                            break;
                        }
                    }                    
                }
                catch (Exception ex) {
                    systemLog.Write(LogType.Error, $"Exception: {ex.Message}");
                }
            }
            finally {
                systemLog.Write(LogType.System, $"{PeerIP}:{PeerPort} is disconnected!");
            }
        }

        private void _socket_OnSDataReceiveString(string DataID, string DataString, int DataSize, int UserDataSize, int UserDataPoint, bool OnTimeOut) {

            try {
                for (int i = 0; i < DataSize; i++) {
                    if (DataString[i] == '$') {
                        _recvPacket = string.Empty;
                        _recvPacket += DataString[i];
                    }
                    else if (DataString[i] == '#') {
                        _recvPacket += DataString[i];

                        SaveAsFile.Write($"[{DateTime.Now.ToString("HH:mm:ss")}] {_recvPacket}");

                        string ip = DataID.Split(',')[0];
                        string cmd = _recvPacket.Substring(1, 3);

                        _lvDataView.Items.Add($"[{DateTime.Now.ToString("HH:mm:ss")}][{ip}] {_recvPacket}");
                        if (_lvDataView.Items.Count > 100)
                            _lvDataView.Items.RemoveAt(0);
                        _lvDataView.Items.MoveCurrentToNext();

                        if (_recvPacket.Length != 32) {
                            systemLog.Write(LogType.Error, $"[Packet Size Error] {_recvPacket}");
                            continue;
                        }

                        if (cmd == "100") {
                            RecvPacket pd = new RecvPacket();
                            pd.mc_ip = ip;

                            switch (_recvPacket[5]) {
                                case '1':
                                    if (_recvPacket[6] == 'H')
                                        pd.lamp_r = 1;
                                    else pd.lamp_r = 0;
                                    break;
                                case '2':
                                    if (_recvPacket[6] == 'H')
                                        pd.lamp_y = 1;
                                    else pd.lamp_y = 0;
                                    break;
                                case '3':
                                    if (_recvPacket[6] == 'H')
                                        pd.lamp_g = 1;
                                    else pd.lamp_g = 0;
                                    break;
                                case '4':
                                    if (_recvPacket[6] == 'H')
                                        pd.wo_cnt = 1;
                                    break;
                            }
                            if (_recvPacket.Substring(7, 14) == "00000000000000")
                                pd.wo_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            else pd.wo_dt = DateTime.ParseExact(_recvPacket.Substring(7, 14), "yyyyMMddHHmmss", new CultureInfo("ko-KR", true)).ToString("yyyy-MM-dd HH:mm:ss");

                            if (TcpKey.IsHigh) {
                                if (_recvPacket[6] == 'H') {
                                    lock (_arrPacket) _arrPacket.Add(pd);
                                }
                            }
                            else {
                                lock (_arrPacket) _arrPacket.Add(pd);
                            }

                            for (int j = 0; j < _arrConnectedDeviceItems.Count; j++) {
                                if (_arrConnectedDeviceItems[j].lbIP.Content.ToString() == ip)
                                    _arrConnectedDeviceItems[j].AddCount();
                            }
                        }
                        else if (cmd == "010") {
                            int rt_Sync = _socket.SSendString(DataID, $"$011   {DateTime.Now.ToString("yyyyMMddHHmmss")}00#");
                            if (rt_Sync == 1)
                                systemLog.Write(LogType.System, $"{ip} is time sync completed!");
                        }
                        else if (cmd == "020") {
                            int rt_Alive = _socket.SSendString(DataID, $"$021                 00#");
                            if (rt_Alive == 1)
                                systemLog.Write(LogType.System, $"{ip} is alive checked!");
                        }
                        else if (cmd == "033") {
                            for (int j = 0; j < _arrConnectedDeviceItems.Count; j++) {
                                if (_arrConnectedDeviceItems[j].lbIP.Content.ToString() == ip)
                                    _arrConnectedDeviceItems[j].SetModeWork();
                            }
                        }
                        else if (cmd == "044") {
                            systemLog.Write(LogType.Error, $"{ip} 단말기는 인증 등록이 필요합니다. 관리자에게 문의하세요.");
                        }
                    }
                    else {
                        _recvPacket += DataString[i];
                    }
                }
            }
            catch(Exception ex) {
                systemLog.Write(LogType.Error, $"Mitsubishi Thread Exception: { ex.Message}");
            }
        }

        [STAThread]
        void RunFANUC(object objTurn) {
            int i = Convert.ToInt32(objTurn);

            while (flag) {
                while (isRunning) {
                    try {
                        try {
                            string ip = TcpKey.FANUC_IP[i];
                            ushort port = Convert.ToUInt16(TcpKey.FANUC_Port[i]);
                            short ret;
                            ushort handle;
                            ret = Focas1.cnc_allclibhndl3(ip, port, 10, out handle);
                            if (ret == Focas1.EW_SOCKET) {
                                dataLog.Write(LogType.Error, $"[{ip}] FANUC PLC에 접속하지 못했습니다. (-16)");
                            }
                            else if (ret == Focas1.EW_OK) {
                                Focas1.ODBST stat = new Focas1.ODBST();
                                Focas1.cnc_statinfo(handle, stat);

                                RecvPacket rcv = new RecvPacket() {
                                    wo_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                    mc_ip = ip
                                };

                                bool isEvent = false;
                                short _tmpRun = stat.run;
                                short _tmpEmer = stat.emergency;
                                if (_run[i] != _tmpRun || _emergency[i] != _tmpEmer) {
                                    switch (stat.run) {
                                        case 0: // MSTB IN-POSITION
                                            rcv.lamp_r = 1;
                                            break;

                                        case 1: // MSTB MOTION
                                            rcv.lamp_y = 1;
                                            break;

                                        case 2: // MSTB (DWELL)
                                            rcv.lamp_g = 1;
                                            break;

                                        case 3: // MSTB (IN FEED)
                                            rcv.lamp_g = 1;
                                            break;

                                        case 4: // MSTB (SPINDLE STOP)
                                            rcv.lamp_g = 1;
                                            break;

                                        case 8: // MSTB (TAP)
                                            rcv.lamp_y = 1;
                                            break;
                                    }

                                    switch (stat.emergency) {
                                        case 1: // MSTB RESET
                                            rcv.lamp_r = 1;
                                            break;

                                        case 2: // MTSB EMERGENCYSTOP
                                            rcv.lamp_r = 1;
                                            break;

                                        case 0: // MSTB NORMAL
                                            break;
                                    }
                                    rcv.wo_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    lock (_arrPacket) _arrPacket.Add(rcv);

                                    _run[i] = _tmpRun;
                                    _emergency[i] = _tmpEmer;

                                    isEvent = true;
                                }

                                #region [완삭 체크]
                                Focas1.ODBSYS sys = new Focas1.ODBSYS();
                                Focas1.IODBPSD param = new Focas1.IODBPSD();
                                Focas1.cnc_sysinfo(handle, sys);
                                short axis = short.Parse(new string(sys.axes));
                                ret = Focas1.cnc_rdparam(handle, 6711, -1, 8, param);

                                int TotalCount = Convert.ToInt32(param.u.cdata);

                                if (_fanucArr[i].wo_cnt != TotalCount) {
                                    if (isEvent) // 상태 패킷은 이미 큐에 있으므로 수량은 새 패킷으로
                                        rcv = new RecvPacket() { mc_ip = ip };
                                    if (_fanucArr[i].wo_cnt == 999) {
                                        // 프로그램 재시작
                                        _fanucArr[i].wo_cnt = TotalCount;

                                        rcv.wo_cnt = 1;
                                        rcv.wo_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                        rcv.total_cnt = TotalCount;
                                        lock (_arrPacket) _arrPacket.Add(rcv);
                                    }
                                    else if (_fanucArr[i].wo_cnt < TotalCount) {
                                        for (int z = 0; z < (TotalCount - _fanucArr[i].wo_cnt); z++) {
                                            rcv.wo_cnt = 1;
                                            rcv.wo_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                            rcv.total_cnt = TotalCount;
                                            lock (_arrPacket) _arrPacket.Add(rcv);
                                        }
                                        _fanucArr[i].wo_cnt = TotalCount;
                                    }
                                    else // 카운터가 리셋되어 작아짐
                                        _fanucArr[i].wo_cnt = TotalCount;
                                    isEvent = true;
                                }
                                #endregion

                                if (handle != Focas1.EW_OK)
                                    Focas1.cnc_freelibhndl(handle);
                                
                                if (isEvent) {
                                    dataLog.Write(LogType.Normal, $"[{ip}] power:{_run[i]}, emergency:{_emergency[i]}, count: {_fanucArr[i].wo_cnt}, total count : {TotalCount}");
                                }
                            }

                        }
                        catch { }
                    }
                    finally {
                        Thread.Sleep(1000);
                    }
                }
                Thread.Sleep(3000);
            }
        }

        #endregion

        // 여러 스레드가 Add하고 DB 스레드만 앞에서부터 지우므로, Add와 RemoveRange는 잠근다.
        private List<RecvPacket> _arrPacket = new List<RecvPacket>();
        void Run() {
            while (true) {
                while (isRunning) {                    
                    for (int i = _arrPacket.Count, length = 0; length < i; length++) {
                        short result = -1;
                        try {
                            try {
                                string errMsg = string.Empty;
                                result = DBMssql.Set<RecvPacket>(eSP.SP_WORKCOUNT, _arrPacket[length], ref errMsg);
                                if (result == 1) {
                                    systemLog.Write(LogType.System, $"데이터베이스 Insert 성공! {length + 1}/{i} ");
                                    if (Env.WriteCSV(_arrPacket[length]) == 1)
                                        systemLog.Write(LogType.System, $"CSV File이 생성 되었습니다!");
                                }
                                else if (result == 0) {
                                    systemLog.Write(LogType.Error, $"데이터베이스 Insert 실패! {length + 1}/{i}");
                                    lock (_arrPacket) _arrPacket.RemoveRange(0, length);
                                    if (length == 0)
                                        lock (_arrPacket) _arrPacket.RemoveRange(0, 1);
                                    break;
                                }                                    
                                Thread.Sleep(10);
                            }
                            catch (Exception ex) {
                                systemLog.Write(LogType.Error, $"Exception: {ex.Message}");
                                lock (_arrPacket) _arrPacket.RemoveRange(0, length);
                                result = 0; // 실패와 같이 이번 회차를 끝낸다
                                break;
                            }
                        }
                        finally {
                            if (length == i - 1 && result != 0)
                                lock (_arrPacket) _arrPacket.RemoveRange(0, i);
                        }
                    }

                    Thread.Sleep(2000);
                }
                Thread.Sleep(1000);
            }
        }

        private void SortDeviceItems() {
            try {
                List<string> arrClient = _arrConnectedDeviceIP.OrderBy(q => q).ToList();
                for (int i = 0; i < arrClient.Count; i++) {
                    for (int j = 0; j < _arrConnectedDeviceItems.Count; j++) {
                        if (arrClient[i] == _arrConnectedDeviceItems[j].lbIP.Content.ToString()) {
                            sp_devicelist.Children.Remove(_arrConnectedDeviceItems[j]);
                            _arrConnectedDeviceItems[j].lbNo.Content = (i + 1).ToString();
                            sp_devicelist.Children.Add(_arrConnectedDeviceItems[j]);
                        }
                    }
                }
            }
            catch(Exception ex) {
                systemLog.Write(LogType.Error, $"Device List Sort Exception: {ex.Message}");
            }
        }

        #region Button Events
        [Obsolete]
        private void btnServerStart_Click(object sender, RoutedEventArgs e) {            
            ServerStart();
            isRunning = true;
        }

        private void ServerStart() {
            try {
                _socket.ServerActive = true;
                if (!_socket.ServerActive)
                    systemLog.Write(LogType.Error, $"TCP Server can't opened!");
                else systemLog.Write(LogType.System, $"TCP Server is opened! [Port: 10004]");

                if (!_thDBInsert.IsAlive)
                    _thDBInsert.Start();

                btnServerStart.IsEnabled = false;
                btnServerClose.IsEnabled = true;
                btnSetting.IsEnabled = false;
                isRunning = true;

                if (!thList.Any(th => th.IsAlive)) {
                    for(int i = 0; i < thList.Count; i++)
                        thList[i].Start(i);
                }
            }
            catch (Exception ex) {
                systemLog.Write(LogType.Error, $"Exception: {ex.Message}");
            }
        }

        [Obsolete]
        private void btnServerClose_Click(object sender, RoutedEventArgs e) {
            try {
                if (_socket.ServerActive)
                    _socket.ServerActive = false;

                btnServerStart.IsEnabled = true;
                btnServerClose.IsEnabled = false;
                btnSetting.IsEnabled = true;

                _arrConnectedDeviceIP.Clear();                
                _arrConnectedDevicePort.Clear();
                _arrConnectedDeviceItems.Clear();
                sp_devicelist.Children.Clear();

                isRunning = false;
                systemLog.Write(LogType.System, $"TCP Server is closed! [Port: 10004]");
            }
            catch(Exception ex) {
                systemLog.Write(LogType.Error, $"Exception: {ex.Message}");
            }
        }

        private void btnSyncTime_Click(object sender, RoutedEventArgs e) {
            try {
                int rt = _socket.SBrodcastMsg($"$011   {DateTime.Now.ToString("yyyyMMddHHmmss")}00#");
                systemLog.Write(LogType.System, $"Client async completed! ({rt}/{_socket.SConnectedCount})");
            }
            catch(Exception ex) {
                systemLog.Write(LogType.Error, $"Exception: {ex.Message}");
            }
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e) {
            try {
                ucSettings setting = new ucSettings();
                ThemedWindow win = new ThemedWindow {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Width = 600,
                    Height = 460
                };
                win.Content = setting;
                win.ShowDialog();
            }
            catch (Exception ex) {
                DXMessageBox.Show($"환경설정 팝업 창 호출에 실패하였습니다.\nException: {ex.Message}");
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            try {                
                if (DXMessageBox.Show($"모든 디바이스 연결을 해제하고 프로그램을 종료합니다.\n계속하시겠습니까?", "프로그램 종료", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    if (_t.IsEnabled)
                        _t.Stop();
                    if (_socket.ServerActive)
                        _socket.ServerActive = false;
                    
                    if (thList.Any(th => th.IsAlive)) {
                        for (int i = 0; i < thList.Count; i++)
                            thList[i].Interrupt();
                    }

                    Close();
                }
            }
            catch { }
        }

        #endregion
    }
}
