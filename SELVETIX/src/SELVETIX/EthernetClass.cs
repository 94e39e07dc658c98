using System.Net.Sockets;
using OpenNETCF.Net;
using OpenNETCF.Win32;
using System.Collections;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using SELVETIX.Variables;




namespace SELVETIX
{
    /// <summary>
    /// Класс, предоставляющий функции работы с устройствами Ethernet
    /// </summary>
    public class EthernetClass
    {
        #region WinAPI
        [DllImport("coredll.dll")]
        public static extern uint GetLastError();
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(System.IntPtr hDevice,uint dwIoControlCode,byte[] lpInBuffer,int nInBufferSize,byte[] lpOutBuffer,int nOutBufferSize,ref uint lpBytesReturned,System.IntPtr lpOverlapped);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr CreateFile(string FileName, uint DesiredAccess,uint  ShareMode,uint SecurityAttributes,uint CreationDisposition,uint FlagsAndAttributes,int hTemplateFile);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool CloseHandle(System.IntPtr hObject);

        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const int INVALID_HANDLE_VALUE = -1;
        private const uint OPEN_EXISTING = 0x3;
        private const uint IOCTL_NDIS_BIND_ADAPTER = 0x170032;
        private const uint IOCTL_NDIS_REBIND_ADAPTER = 0x17002E;
        private const uint IOCTL_NDIS_UNBIND_ADAPTER = 0x170036;
        private const uint IOCTL_SERVICE_START = 0x41000004;
        private const uint IOCTL_SERVICE_STOP = 0x41000008;
        private const uint IOCTL_SERVICE_REFRESH = 0x4100000C;
        private const uint IOCTL_SERVICE_STATUS = 0x41000020;
        #endregion

        /// <summary>
        /// Получает имя устройства
        /// </summary>
        public string AdapterName { get { return pAdapterName; } }
        /// <summary>
        /// Получает MAC-адрес устройства
        /// </summary>
        public string MACaddress { get { return pMACaddress; } }        //чтение MAC-адреса

        /// <summary>
        /// Переменные устройства. Для работы модуля необходимо, чтобы данная переменная ссылалась на основной объект устройства 
        /// </summary>
        public DeviceVariables Device;
       
        /// <summary>
        /// Set to true only when RefreshAdapterSettings finds an adapter.
        /// </summary>
        public bool Alive;
        public string pAdapterName = "";
        private string pMACaddress = "";
        /// <summary>
        /// Mirrors the registry value last written or read: 1 is DHCP, 0 is a static address.
        /// </summary>
        public byte DHCPenable = 0;             //Enable DHCP: 1 - включен, 0 - выключен
        public string IP_adress = "197.0.0.1";  //IP-адрес
        public string Subnet_mask = "255.255.255.0";//Маска подсети
        public string Gateway = "0.0.0.0";
        public int Port = 502;                  //Порт для работы с TCP/IP
        private System.Net.Sockets.TcpListener tcpl;
        private System.Threading.Thread ListenThread;
        private bool StopThread = false;        //Переменная, запрашивающая поток слушания TCP/IP порта остановиться
        private System.Collections.ArrayList ClientsArray = new ArrayList();        //Массив подключённых клиентов

        public bool EnableLOG = false;                  //Если true, то в LOG будет выводиться лог работы порта. Если false, то лог вестись не будет
        public System.Collections.ArrayList LOG = new ArrayList();               // Массив дамп всех обменов  ModbusRTU подключенных устройств
        public uint LOGLength = 100;            //Размер лога

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="Device">Объект типа DeviceVariables - описатель параметров устройства</param>
        public EthernetClass(SELVETIX.Variables.DeviceVariables Device)
        {
            this.Device = Device;
            // The current settings of the first adapter overwrite the field defaults. With no
            // adapter the defaults stay and Alive stays false.
            RefreshAdapterSettings();            
        }
        private void SendMessage(string msg)
        {
            // Messages are discarded entirely while EnableLOG is false.
            if (EnableLOG)
                lock (LOG.SyncRoot)
                {
                    LOG.Add(msg);
                    // Oldest entries are dropped first, so LOG never holds more than LOGLength
                    // messages. With LOGLength 0 it stays empty.
                    while (LOG.Count > LOGLength)
                        LOG.RemoveAt(0);
                }
        }
        /// <summary>
        /// Обновление данных об устройстве в соответствии с его  текущими настройками. 
        /// Обычно, необходимости в вызове данной команды нет, но если извне были изменены 
        /// настройки (в редакторе рееста, например), то требуется вызвать эту команду
        /// </summary>
        /// <returns>True, если сетевой адаптер найден; иначе false</returns>
        public bool RefreshAdapterSettings()
        {//Обновляет все данные в соответствии с текущим локальным именем
            AdapterCollection adapters = Networking.GetAdapters();
            // Only the first adapter is used: the loop returns on its first pass. False means no
            // adapter was found, and the fields keep their previous values.
            foreach (OpenNETCF.Net.Adapter adapter in adapters)
            {
                pAdapterName = adapter.Name;
                // The MAC is written as six decimal bytes joined by dots, e.g. 0x00 0x1A 0x2B 0x3C
                // 0x4D 0x5E gives "0.26.43.60.77.94".
                pMACaddress = adapter.MacAddress[0] + "." + adapter.MacAddress[1] + "." + adapter.MacAddress[2] + "." + adapter.MacAddress[3] + "." + adapter.MacAddress[4] + "." + adapter.MacAddress[5];
                DHCPenable = (byte)(adapter.DhcpEnabled ? 1 : 0);
                IP_adress = adapter.CurrentIpAddress;
                Subnet_mask = adapter.CurrentSubnetMask;
                Gateway = adapter.Gateway;
                Alive = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Запрос перечня имён всех зарегистрированных в системе сетевых устройств
        /// </summary>
        /// <returns>Массив строк, содержащих локальные имена устройств</returns>
        public ArrayList GetSysAdaptersNames()
        {//Получение имен всех устройств
            AdapterCollection adapters = Networking.GetAdapters();
            ArrayList defaultValues = new ArrayList();
            foreach (OpenNETCF.Net.Adapter adapter in adapters)
            {
                defaultValues.Add(adapter.Name);
                defaultValues.Add(" -MAC: " + adapter.MacAddress[0] + "." + adapter.MacAddress[1] + "." + adapter.MacAddress[2] + "." + adapter.MacAddress[3]);
                defaultValues.Add(" -IP: " + adapter.CurrentIpAddress);
                defaultValues.Add(" -Mask: " + adapter.CurrentSubnetMask);
                defaultValues.Add(" -Gateway: " + adapter.Gateway);
            }
            return defaultValues;
        }
        /// <summary>
        /// Установка параметров адаптера
        /// </summary>
        /// <param name="ip_address">IP-адрес адаптера</param>
        /// <param name="subnet_mask">Маска подсети</param>
        /// <param name="Gateway">Основной шлюз</param>
        public void setAdapterSettings(string ip_address, string subnet_mask, string Gateway)
        {
            AdapterCollection adapters = Networking.GetAdapters();
            if (adapters.Count > 0)
            {
                OpenNETCF.Net.Adapter adapter = adapters[0];
                if (adapter == null)
                    return;
                // The TCP/IP parameters of the adapter live under HKLM\comm\<adapter
                // name>\Parms\Tcpip.
                string ckey = "\\comm\\" + adapter.Name + "\\Parms\\Tcpip";//key for all parameters adapter
                RegistryKey TCPIP_key = OpenNETCF.Win32.Registry.LocalMachine.OpenSubKey(ckey, true);
                // A static address only takes effect with DHCP off, so every static setter also
                // writes EnableDHCP = 0.
                TCPIP_key.SetValue("EnableDHCP", 0);
                TCPIP_key.SetValue("IpAddress", ip_address);
                TCPIP_key.SetValue("SubnetMask", subnet_mask);
                TCPIP_key.SetValue("DefaultGateway", Gateway);
                TCPIP_key.Close();
                Thread.Sleep(1000);
                RebindAdapter();
                // The fields change only after RebindAdapter returns. If it throws, the registry
                // already holds the new values while the fields keep the old ones.
                DHCPenable = 0;
                IP_adress = ip_address;
                Subnet_mask = subnet_mask;
                this.Gateway = Gateway;
            }
            else
                throw new AdapterException(GetLastError(), "Не обнаружено сетевых адаптеров в системе...");
        }
        /// <summary>
        /// Установка IP-адреса адаптера
        /// </summary>
        /// <param name="ip_address">IP-адрес адаптера</param>
        /// <param name="ToAdapter">False - только записать в реестр, не загружать в адаптер; True - записать И загрузить в адаптер</param>
        public void setIPaddress(string ip_address,bool ToAdapter)
        {
            AdapterCollection adapters = Networking.GetAdapters();
            if (adapters.Count > 0)
            {
                OpenNETCF.Net.Adapter adapter = adapters[0];
                if (adapter == null)
                    return;
                string ckey = "\\comm\\" + adapter.Name + "\\Parms\\Tcpip";//key for all parameters adapter
                RegistryKey TCPIP_key = OpenNETCF.Win32.Registry.LocalMachine.OpenSubKey(ckey, true);
                TCPIP_key.SetValue("EnableDHCP", 0);
                TCPIP_key.SetValue("IpAddress", ip_address);
                TCPIP_key.Close();
                // With ToAdapter false the value is only stored in the registry and takes effect
                // at the next rebind.
                if (ToAdapter)
                    RebindAdapter();
                IP_adress = ip_address;
                DHCPenable = 0;
            }
            else
                throw new AdapterException(GetLastError(), "Не обнаружено сетевых адаптеров в системе...");
        }
        /// <summary>
        /// Запись MAC-адреса устройства
        /// </summary>
        /// <param name="mac_address">Массив, содержащий MAC-адрес</param>
        /// <param name="ToAdapter">False - только записать в реестр, не загружать в адаптер; True - записать И загрузить в адаптер</param>
        public void setMACaddress(byte[] mac_address,bool ToAdapter)
        {
            // Arrays shorter than 6 bytes are ignored silently. A longer array is written whole to
            // the registry, but only its first six bytes go into pMACaddress.
            if (mac_address.Length < 6)
                return;
            AdapterCollection adapters = Networking.GetAdapters();
            if (adapters.Count > 0)
            {
                OpenNETCF.Net.Adapter adapter = adapters[0];
                if (adapter == null)
                    return;
                string ckey = "\\comm\\" + adapter.Name + "\\Parms";//key for all parameters adapter
                RegistryKey MAC_key = OpenNETCF.Win32.Registry.LocalMachine.OpenSubKey(ckey, true);
                // The MAC is stored as a binary value under the Parms key, not under Tcpip.
                MAC_key.SetValue("Mac", mac_address);
                MAC_key.Close();
                if (ToAdapter)
                    RebindAdapter();
                pMACaddress = mac_address[0] + "." + mac_address[1] + "." + mac_address[2] + "." + mac_address[3] + "." + mac_address[4] + "." + mac_address[5];
            }
            else
                throw new AdapterException(GetLastError(), "Не обнаружено сетевых адаптеров в системе...");
        }
        /// <summary>
        /// Установка маски подсети
        /// </summary>
        /// <param name="subnet_mask">Маска подсети</param>
        /// <param name="ToAdapter">False - только записать в реестр, не загружать в адаптер; True - записать И загрузить в адаптер</param>
        public void setSubnetMask(string subnet_mask,bool ToAdapter)
        {
            AdapterCollection adapters = Networking.GetAdapters();
            if (adapters.Count > 0)
            {
                OpenNETCF.Net.Adapter adapter = adapters[0];
                if (adapter == null)
                    return;
                string ckey = "\\comm\\" + adapter.Name + "\\Parms\\Tcpip";//key for all parameters adapter
                RegistryKey MAC_key = OpenNETCF.Win32.Registry.LocalMachine.OpenSubKey(ckey, true);
                MAC_key.SetValue("EnableDHCP", 0);
                MAC_key.SetValue("SubnetMask", subnet_mask);
                MAC_key.Close();
                if (ToAdapter)
                    RebindAdapter();
                Subnet_mask = subnet_mask;
                DHCPenable = 0;
            }
            else
                throw new AdapterException(GetLastError(), "Не обнаружено сетевых адаптеров в системе...");
        }
        /// <summary>
        /// Установка основного шлюза
        /// </summary>
        /// <param name="Gateway">IP-адрес основного шлюза</param>
        /// <param name="ToAdapter">False - только записать в реестр, не загружать в адаптер; True - записать И загрузить в адаптер</param>
        public void setGateway(string Gateway, bool ToAdapter)
        {
            AdapterCollection adapters = Networking.GetAdapters();
            if (adapters.Count > 0)
            {
                OpenNETCF.Net.Adapter adapter = adapters[0];
                if (adapter == null)
                    return;
                string ckey = "\\comm\\" + adapter.Name + "\\Parms\\Tcpip";//key for all parameters adapter
                RegistryKey TCPIP_key = OpenNETCF.Win32.Registry.LocalMachine.OpenSubKey(ckey, true);
                TCPIP_key.SetValue("EnableDHCP", 0);
                TCPIP_key.SetValue("DefaultGateway", Gateway);
                TCPIP_key.Close();
                if (ToAdapter)
                    RebindAdapter();
                this.Gateway = Gateway;                
                DHCPenable = 0;
            }
            else
                throw new AdapterException(GetLastError(), "Не обнаружено сетевых адаптеров в системе...");
        }
        /// <summary>
        /// Установка типа сетевого соединения. //0 - фиксированный адрес, выбирается из реестра; 1 (рекомендуется) - DHCP (динамический)
        /// </summary>
        /// <param name="enDHCP">0 - фиксированный адрес, выбирается из реестра; 1 (рекомендуется) - DHCP (динамический)</param>
        /// <param name="ToAdapter">False - только записать в реестр, не загружать в адаптер; True - записать И загрузить в адаптер</param>
        public void setEnableDHCP(int enDHCP,bool ToAdapter)
        {            
            AdapterCollection adapters = Networking.GetAdapters();
            //при динамическом не нужны ни маска, ни ip адрес, и еще шлюз
            if (adapters.Count > 0)
            {
                OpenNETCF.Net.Adapter adapter = adapters[0];
                if (adapter == null)
                    return;
                string ckey = "\\comm\\" + adapter.Name + "\\Parms\\Tcpip";//key for all parameters adapter
                RegistryKey TCPIP_key = OpenNETCF.Win32.Registry.LocalMachine.OpenSubKey(ckey, true);
                // The value goes to the registry as given, but the field keeps only its low byte:
                // 256 is stored as 256 and read back here as 0.
                TCPIP_key.SetValue("EnableDHCP", enDHCP);
                TCPIP_key.Close();
                if (ToAdapter)
                    RebindAdapter();
                DHCPenable = (byte)enDHCP;
            }
            else
                throw new AdapterException(GetLastError(), "Не обнаружено сетевых адаптеров в системе...");
        }
        /// <summary>
        /// Перезагрузка адаптера
        /// </summary>
        public void RebindAdapter()
        {//чтобы вступили в силу изменения в ключе должно быть произведено пересвязывание адаптера и стека IP
            IntPtr hNDIS;
            uint lpBytesReturned = 0;

            // ShareMode 0 opens the NDIS driver exclusively. Both a zero handle and
            // INVALID_HANDLE_VALUE are treated as failure below.
            hNDIS = CreateFile("NDS0:", GENERIC_READ | GENERIC_WRITE, 0, 0, OPEN_EXISTING, 0, 0); //=NDS0: - NDIS driver device, INVALID_HANDLE_VALUE= -1 в .Net за него считают IntPtr.
            if ((hNDIS == IntPtr.Zero) || (hNDIS == (IntPtr)INVALID_HANDLE_VALUE))
                throw new AdapterException(GetLastError(), "NDIS driver CreateFile error");

            // The adapter rebound is the one RefreshAdapterSettings recorded, which is the first
            // adapter. The set methods write to the registry key of that same adapter.
            string AdName = AdapterName;
            // Unicode takes 2 bytes per character, and the two extra characters stay zero to
            // terminate the string. For a 5-character name this gives 14 bytes: 10 of text and 4
            // zeros.
            byte[] bAdName = new byte[(AdName.Length + 2) * 2];
            Encoding.Unicode.GetBytes(AdName, 0, AdName.Length, bAdName, 0);

            uint Tries = 0;
            uint counter = 0;

            // Each failed rebind waits 10 ms. Tries is never reset, so after 500 failures every
            // further failure also waits 3 s and counts once. The 504th failure throws, after
            // roughly 5 s + 4 × 3 s.
            while (!DeviceIoControl(hNDIS, IOCTL_NDIS_REBIND_ADAPTER, bAdName, bAdName.Length, null, 0, ref lpBytesReturned, IntPtr.Zero))
            {
                Tries++;
                System.Threading.Thread.Sleep(10);
                if (Tries > 500)
                {
                    counter++;
                    System.Threading.Thread.Sleep(3000);
                    if (counter > 3)
                    {
                        CloseHandle(hNDIS);
                        throw new AdapterException(GetLastError(), "Ошибка: " + GetLastError().ToString() + ". Не получилось обновить сетевой адаптер. Попробуйте ещё раз.");
                    }
                }
            }
            CloseHandle(hNDIS);
        }
        /// <summary>
        /// Остановка слушания TCP/IP порта
        /// </summary>
        /// <returns>True - TCP/IP порт был закрыт; False - прошло более 3 секунд, а порт так и не был закрыт</returns>
        public bool StopTcpListener()
        {
            StopThread = true;
            // Stopping the listener makes a blocked AcceptSocket throw. The thread's finally block
            // then clears ListenThread, which the loop below polls. tcpl exists only after
            // StartNewTcpListener has run its thread.
            tcpl.Stop();
            int Timer = 0;
            
            // Polls 30 times at 100 ms and returns false on the 31st, about 3 s in total.
            while (ListenThread != null)
            {
                System.Threading.Thread.Sleep(100);
                Timer++;
                if (Timer > 30)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Запуск слушания TCP/IP порта
        /// </summary>
        public void StartNewTcpListener()
        {
            // Only one listener thread runs at a time; calls made while it is alive do nothing.
            if (ListenThread == null)
            {
                StopThread = false;
                ListenThread = new System.Threading.Thread(this.TcpListenerThread);
                ListenThread.Priority = ThreadPriority.Highest;
                ListenThread.Start();
            }
        }
        private void TcpListenerThread()
        {
            // A new listener is created on each start, so a change to Port applies from the next
            // start.
            tcpl = new TcpListener(Port);
            try
            {
                tcpl.Start();
                SendMessage("Запущено прослушивание TCP/IP порта "+Port.ToString());
                while (!StopThread)
                {
                    Socket s = tcpl.AcceptSocket();
                    if (s.Connected)
                    {
                        // Each client object owns its socket and thread, and removes itself from
                        // ClientsArray when its exchange ends.
                        ClientsArray.Add(new ListenClientClass(s, this));
                        SendMessage("Подключился клиент.");
                    }
                }
            }
            catch (Exception)
            { 
            }
            finally
            {
                tcpl.Stop();
                // Clearing ListenThread here is what lets StopTcpListener finish and
                // StartNewTcpListener start again. StopThread is reset so the next start begins
                // clean.
                ListenThread = null;
                StopThread = false;
            }
        }
        private class ListenClientClass
        {
            private EthernetClass BaseAdapter;
            private System.Net.Sockets.Socket ClientSocket;
            private System.Threading.Thread ListenThread;


            public ListenClientClass(System.Net.Sockets.Socket ClientSocket, EthernetClass BaseAdapter)
            {
                this.ClientSocket = ClientSocket;
                this.BaseAdapter = BaseAdapter;
                ListenThread = new System.Threading.Thread(this.ExchangeThread);
                ListenThread.Priority = ThreadPriority.Highest;
                ListenThread.Start();
            }

            private void ExchangeThread()
            {
                if (BaseAdapter == null || ClientSocket == null) return;
                byte[] Buffer = new byte[600];
                byte[] AnsBuffer = null;
                int recv = 0;
                int count = 0;
                byte len;   //Длина запроса
                string logsrt = "";
                System.Net.Sockets.NetworkStream tcpStream = new System.Net.Sockets.NetworkStream(ClientSocket);
                try
                {
                    // Client threads read the same StopThread flag between requests.
                    while (!BaseAdapter.StopThread)
                    {
                        count = 0;	//читается заголовок запроса
                        logsrt = "";
                        // A TCP read can return fewer bytes than asked for, so the 6-byte header
                        // is gathered in a loop. A read of 0 means the peer closed, and the
                        // finally block then cleans up.
                        while (count < 6)
                        {
                            recv = tcpStream.Read(Buffer, count, 6 - count);
                            if (recv > 0) count += recv;
                            else return;
                        }

                        // The header follows Modbus TCP: bytes 2–3 are the protocol identifier and
                        // must be zero. Byte 4, the high byte of the length, must also be zero, so
                        // a request body is at most 255 bytes. Any other header closes the
                        // connection.
                        if ((Buffer[2] != 0) || (Buffer[3] != 0) || (Buffer[4] != 0)) return;
                        len = Buffer[5];
                        if (len == 0) return;

                        // Reads until the whole body of len bytes has arrived. The largest frame
                        // is 6 + 255 = 261 bytes, which fits the 600-byte Buffer.
                        while (count < (6 + len))
                        {
                            recv = tcpStream.Read(Buffer, count, 6 + len - count);
                            if (recv > 0) count += recv;
                            else return;
                        }

                        for (int i = 0; i < count; i++)
                            logsrt += Buffer[i].ToString() + " ";
                        BaseAdapter.SendMessage("Получено: " + logsrt);

                        // Byte 6 is the unit identifier. A request for another address gets no
                        // reply, but the connection stays open for the next request.
                        if (Buffer[6] == BaseAdapter.Device.DevAddress)//формирование и отправка ответа на запрос
                        {
                            AnsBuffer = BaseAdapter.Device.ModbusTcpAnswer(Buffer);
                            tcpStream.Write(AnsBuffer, 0, AnsBuffer.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                    BaseAdapter.SendMessage("Ошибка TCP обмен: " + ex.Message);
                }
                finally
                {                    
                    // Any end of the exchange closes the stream and socket and drops this client
                    // from the list: peer close, bad header, stop request or exception.
                    tcpStream.Flush();
                    tcpStream.Close();
                    ClientSocket.Close();
                    BaseAdapter.ClientsArray.Remove(this);
                    BaseAdapter.SendMessage("Отключился клиент.");
                }
            }
        }


    }
}
