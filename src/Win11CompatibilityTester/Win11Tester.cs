/*
 * Runs the Windows 11 hardware checks. Each check reads its values from the registry, the
 * environment or the framework, logs what it read through the caller's ITesterInterface and returns
 * its results. A value that cannot be read gives a failing result whose text says so, never an
 * exception, since the checks run on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;

namespace Win11CompatibilityTester
{
    public class Win11Tester
    {
        public interface ITesterInterface
        {
            void logLine(string sLine);
        }

        public enum TestState
        {
            pass,
            fail
        }

        public enum TestType
        {
            cpu,
            memory,
            hdd,
            uefi,
            secureboot,
            tpm,
            graphics,
            screen
        }

        public class TestResult
        {
            public TestState state;
            public string sInfo;
            public TestType type;

            public TestResult(TestType type, bool pass, string sInfo)
            {
                this.type = type;
                this.state = pass ? TestState.pass : TestState.fail;
                this.sInfo = sInfo;
            }
        }

        private const int minCpuCores = 2;
        private const int minCpuMHz = 1000;
        private const int minMemoryGB = 4;
        private const int minDiskGB = 64;
        // The first number of a display driver's version tells its WDDM version: 20 is WDDM 2.0.
        private const int minWddmDriverVersion = 20;
        private const int minScreenWidth = 1280;
        private const int minScreenHeight = 720;

        private const string keyLocalMachine = @"HKEY_LOCAL_MACHINE\";
        private const string keyCpu = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";
        private const string keyDisplayClass = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";

        public static DateTime getDatabaseTimeStamp()
        {
            return TesterResources.getTimeStamp();
        }

        /// <summary>
        /// Windows 11 still reports major version 10, so a build of 22000 or later counts as 11.
        /// </summary>
        public static int getMajorWindowsVersion()
        {
            string sKey = keyLocalMachine + @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            int build;
            if (int.TryParse(Registry.GetValue(sKey, "CurrentBuildNumber", null) as string, out build) && build >= 22000)
            {
                return 11;
            }
            return Registry.GetValue(sKey, "CurrentMajorVersionNumber", null) as int? ?? Environment.OSVersion.Version.Major;
        }

        public void internaltestConstants(ITesterInterface log)
        {
            log.logLine("Requirements as of " + getDatabaseTimeStamp().ToShortDateString());
            log.logLine("Processor: 64-bit, at least " + minCpuCores + " cores, at least " + minCpuMHz + " MHz, on the supported list");
            log.logLine("Memory: at least " + minMemoryGB + " GB");
            log.logLine("System drive: at least " + minDiskGB + " GB");
            log.logLine("Firmware: UEFI, Secure Boot capable, TPM 2.0");
            log.logLine("Graphics: DirectX 12, driver version " + minWddmDriverVersion + " or later (WDDM 2.0)");
            log.logLine("Display: at least " + minScreenWidth + " x " + minScreenHeight);
        }

        public List<TestResult> testCPU(ITesterInterface log)
        {
            string sName = Registry.GetValue(keyLocalMachine + keyCpu, "ProcessorNameString", null) as string;
            int? mhz = Registry.GetValue(keyLocalMachine + keyCpu, "~MHz", null) as int?;
            int cores = Environment.ProcessorCount;
            bool is64 = Environment.Is64BitOperatingSystem;
            log.logLine("Processor: " + sName + ", " + mhz + " MHz, " + cores + " cores, 64-bit: " + is64);

            List<TestResult> results = new List<TestResult>();
            results.Add(sName == null ? new TestResult(TestType.cpu, false, "No processor name") : new TestResult(TestType.cpu, isSupportedCpu(sName), sName.Trim()));
            results.Add(mhz == null ? new TestResult(TestType.cpu, false, "No clock speed") : new TestResult(TestType.cpu, mhz >= minCpuMHz, mhz + " MHz"));
            results.Add(new TestResult(TestType.cpu, cores >= minCpuCores, cores + " cores"));
            results.Add(new TestResult(TestType.cpu, is64, is64 ? "64-bit" : "32-bit"));
            return results;
        }

        /// <summary>
        /// Tests the name against the current lists with List.Contains, after bringing it into
        /// their spelling: the vendor, trade marks, generation, core count, the words CPU and
        /// Processor and the clock go, and the tier and model number of the newest Core names are
        /// joined by a hyphen, so "Intel(R) Core(TM) Ultra 7 155H" gives "Core Ultra 7-155H". A
        /// model of Intel's generic family is listed after the word Processor, as "Processor N100".
        /// </summary>
        private static bool isSupportedCpu(string sReported)
        {
            string s = Regex.Replace(sReported, @"\((R|TM|tm)\)", " ");
            s = Regex.Replace(s, @"\s(CPU|@|with)\s.*$|\b(\d+th Gen|Intel|AMD|Qualcomm|[\w-]+-Core|Processor)\b", " ");
            s = Regex.Replace(s, @"\s+", " ").Trim();
            s = Regex.Replace(s, @"^(Core (Ultra )?\d) (\d)", "$1-$3");
            return TesterResources.intelNameslistWin11_24H2_2025_02_28.Contains(s)
                || TesterResources.intelNameslistWin11_24H2_2025_02_28.Contains("Processor " + s)
                || TesterResources.amdNameslist_24H2_2025_02_13.Contains(s)
                || TesterResources.qualcommNameslist_24H2_2025_02_13.Contains(s);
        }

        /// <summary>
        /// Windows reports a little less memory than is fitted, so the size is rounded to whole GB.
        /// </summary>
        public List<TestResult> testMemory(ITesterInterface log)
        {
            ulong bytes = new ComputerInfo().TotalPhysicalMemory;
            long gb = toGB(bytes);
            log.logLine("Memory: " + bytes + " bytes");
            return single(TestType.memory, gb >= minMemoryGB, gb + " GB");
        }

        public List<TestResult> testHddSpace(ITesterInterface log)
        {
            string sDrive = Environment.GetEnvironmentVariable("SystemDrive");
            if (string.IsNullOrEmpty(sDrive))
            {
                log.logLine("System drive: not set");
                return single(TestType.hdd, false, "No system drive");
            }
            long bytes = new DriveInfo(sDrive).TotalSize;
            long gb = toGB((ulong)bytes);
            log.logLine("System drive " + sDrive + ": " + bytes + " bytes");
            return single(TestType.hdd, gb >= minDiskGB, gb + " GB");
        }

        public List<TestResult> testPartitionUEFI(ITesterInterface log)
        {
            int? firmware = Registry.GetValue(keyLocalMachine + @"SYSTEM\CurrentControlSet\Control", "PEFirmwareType", null) as int?;
            log.logLine("PEFirmwareType: " + firmware);
            if (firmware == 2)
            {
                return single(TestType.uefi, true, "UEFI");
            }
            return single(TestType.uefi, false, firmware == 1 ? "Legacy BIOS" : "Unknown firmware");
        }

        /// <summary>
        /// The value exists where the firmware can do Secure Boot; it is 1 while it is on.
        /// </summary>
        public List<TestResult> testSecureBoot(ITesterInterface log)
        {
            int? enabled = Registry.GetValue(keyLocalMachine + @"SYSTEM\CurrentControlSet\Control\SecureBoot\State", "UEFISecureBootEnabled", null) as int?;
            log.logLine("UEFISecureBootEnabled: " + enabled);
            if (enabled == null)
            {
                return single(TestType.secureboot, false, "Not capable");
            }
            return single(TestType.secureboot, true, enabled == 1 ? "On" : "Capable, off");
        }

        public List<TestResult> testTPM(ITesterInterface log)
        {
            string[] devices = new string[0];
            using (RegistryKey acpi = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\ACPI"))
            {
                if (acpi != null)
                {
                    // Key names are not case-sensitive.
                    devices = Array.ConvertAll(acpi.GetSubKeyNames(), sDevice => sDevice.ToUpperInvariant());
                }
            }
            log.logLine("ACPI devices: " + string.Join(", ", devices));
            if (Array.IndexOf(devices, "MSFT0101") >= 0)
            {
                return single(TestType.tpm, true, "TPM 2.0");
            }
            return single(TestType.tpm, false, Array.IndexOf(devices, "PNP0C31") >= 0 ? "TPM 1.2" : "No TPM");
        }

        /// <summary>
        /// Passes when one of the display adapters has a WDDM 2.0 driver, which every DirectX 12
        /// card has. Shows that adapter, else the first one.
        /// </summary>
        public List<TestResult> testGraphicsCard(ITesterInterface log)
        {
            bool pass = false;
            string sInfo = null;
            using (RegistryKey displayClass = Registry.LocalMachine.OpenSubKey(keyDisplayClass))
            {
                foreach (string sAdapter in displayClass == null ? new string[0] : displayClass.GetSubKeyNames())
                {
                    int number;
                    if (!int.TryParse(sAdapter, out number))
                    {
                        continue;
                    }
                    using (RegistryKey adapter = displayClass.OpenSubKey(sAdapter))
                    {
                        string sDesc = adapter.GetValue("DriverDesc") as string;
                        string sVersion = adapter.GetValue("DriverVersion") as string ?? "";
                        log.logLine("Graphics card: " + sDesc + ", driver " + sVersion);
                        int version;
                        bool wddm2 = int.TryParse(sVersion.Split('.')[0], out version) && version >= minWddmDriverVersion;
                        if (sInfo == null || (wddm2 && !pass))
                        {
                            pass = wddm2;
                            sInfo = sDesc + " (driver " + sVersion + ")";
                        }
                    }
                }
            }
            return single(TestType.graphics, pass, sInfo ?? "No graphics card");
        }

        /// <summary>
        /// Passes when one of the screens is large enough. Shows that screen, else the first one.
        /// </summary>
        public List<TestResult> testScreenResolutions(ITesterInterface log)
        {
            bool pass = false;
            string sInfo = null;
            foreach (Screen screen in Screen.AllScreens)
            {
                int width = screen.Bounds.Width;
                int height = screen.Bounds.Height;
                log.logLine("Screen: " + width + " x " + height);
                bool large = width >= minScreenWidth && height >= minScreenHeight;
                if (sInfo == null || (large && !pass))
                {
                    pass = large;
                    sInfo = width + " x " + height;
                }
            }
            return single(TestType.screen, pass, sInfo ?? "No display");
        }

        private static long toGB(ulong bytes)
        {
            return (long)Math.Round(bytes / (1024.0 * 1024.0 * 1024.0));
        }

        private static List<TestResult> single(TestType type, bool pass, string sInfo)
        {
            return new List<TestResult>() { new TestResult(type, pass, sInfo) };
        }
    }
}
