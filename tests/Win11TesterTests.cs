/*
 * Runs the tester's checks against values the tests write into the registry below
 * HKEY_LOCAL_MACHINE, and against the SystemDrive environment variable. The test class also acts
 * as the tester's log sink, so every line the tester logs ends up in the lines list. Each test
 * writes its keys with write, which records the first newly created key so that Dispose can remove
 * the whole tree afterwards. Dispose also puts SystemDrive back. The run helpers build a fresh
 * tester, let it log into this class, and check that each result carries the expected test type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Win11CompatibilityTester;
using Xunit;

namespace Win11CompatibilityTester.Tests
{
    /// <summary>
    /// Calls the checks as the result page does, on values written into the registry (Mono's
    /// emulation here) and removed again after each test.
    /// </summary>
    public class Win11TesterTests : Win11Tester.ITesterInterface, IDisposable
    {
        private const string keyCpu = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";
        private const string keyDisplayClass = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";

        /// <summary>
        /// Every line the tester logs through logLine, kept in order for assertions such as the
        /// "Requirements as of" check.
        /// </summary>
        private readonly List<string> lines = new List<string>();
        /// <summary>
        /// Holds the topmost key that each write call had to create. Keys that already existed are
        /// never recorded, so Dispose leaves them in place.
        /// </summary>
        private readonly List<string> createdKeys = new List<string>();
        /// <summary>
        /// Read when the instance is built, so Dispose can restore the value after a test changes
        /// it or clears it.
        /// </summary>
        private readonly string systemDrive = Environment.GetEnvironmentVariable("SystemDrive");

        void Win11Tester.ITesterInterface.logLine(string sLine)
        {
            lines.Add(sLine);
        }

        public void Dispose()
        {
            // A later write can create a key below one that an earlier write created, as the
            // graphics test does with Properties under the display class key. Reversing the list
            // deletes the deeper key first. Because throwOnMissing is false, deleting a key that
            // is already gone is harmless either way.
            createdKeys.Reverse();
            foreach (string sKey in createdKeys)
            {
                Registry.LocalMachine.DeleteSubKeyTree(sKey, false);
            }
            Environment.SetEnvironmentVariable("SystemDrive", systemDrive);
        }

        /// <summary>
        /// Creates the key below HKEY_LOCAL_MACHINE and sets the value, when one is given; the
        /// first part of the key that did not exist is removed in Dispose.
        /// </summary>
        private void write(string sKey, string sName = null, object value = null)
        {
            string[] parts = sKey.Split('\\');
            // Walks the path from its root one part at a time. For
            // SYSTEM\CurrentControlSet\Control it checks "SYSTEM", then
            // "SYSTEM\CurrentControlSet", then the whole path.
            for (int i = 1; i <= parts.Length; i++)
            {
                string sPart = string.Join("\\", parts, 0, i);
                using (RegistryKey existing = Registry.LocalMachine.OpenSubKey(sPart))
                {
                    if (existing == null)
                    {
                        createdKeys.Add(sPart);
                        // Only the first missing part needs recording, since deleting its tree
                        // also removes everything CreateSubKey adds below it.
                        break;
                    }
                }
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(sKey))
            {
                // A null value creates the key without a value. The theories use this to test a
                // key whose value is absent.
                if (value != null)
                {
                    key.SetValue(sName, value);
                }
            }
        }

        private List<Win11Tester.TestResult> runAll(Func<Win11Tester, List<Win11Tester.TestResult>> test, Win11Tester.TestType type)
        {
            Win11Tester tester = new Win11Tester();
            tester.internaltestConstants(this);
            List<Win11Tester.TestResult> results = test(tester);
            // Fails the test if any result is tagged with a different test type than expected.
            Assert.All(results, r => Assert.Equal(type, r.type));
            return results;
        }

        private Win11Tester.TestResult run(Func<Win11Tester, List<Win11Tester.TestResult>> test, Win11Tester.TestType type)
        {
            // Requires the check to produce exactly one result.
            return Assert.Single(runAll(test, type));
        }

        private List<Win11Tester.TestResult> runCpu(string sName, int mhz)
        {
            write(keyCpu, "ProcessorNameString", sName);
            // Written as a boxed int, so the registry stores it as a DWORD. The processor name
            // above is stored as a string.
            write(keyCpu, "~MHz", mhz);
            // The CPU tests expect two results: the name check at index 0 and the clock check at
            // index 1.
            return runAll(t => t.testCPU(this), Win11Tester.TestType.cpu);
        }

        [Fact]
        public void CpuPassesOnSupportedFastProcessor()
        {
            List<Win11Tester.TestResult> results = runCpu("Intel(R) Core(TM) i5-8250U CPU @ 1.60GHz", 1800);

            Assert.All(results, r => Assert.Equal(Win11Tester.TestState.pass, r.state));
            Assert.Equal("Intel(R) Core(TM) i5-8250U CPU @ 1.60GHz", results[0].sInfo);
            Assert.Equal("1800 MHz", results[1].sInfo);
            Assert.Contains(lines, l => l.Contains("Requirements as of"));
        }

        [Fact]
        public void CpuFailsBelowOneGHz()
        {
            // This name passes in the list theory, so only the clock result at 800 MHz is expected
            // to fail.
            List<Win11Tester.TestResult> results = runCpu("AMD Ryzen 7 3700X 8-Core Processor", 800);

            Assert.Equal(Win11Tester.TestState.fail, results[1].state);
        }

        [Theory]
        [InlineData("Intel(R) Core(TM) i5-8250U CPU @ 1.60GHz", true)]
        [InlineData("12th Gen Intel(R) Core(TM) i7-1260P", true)]
        [InlineData("Intel(R) Core(TM) Ultra 7 155H", true)]
        [InlineData("AMD Ryzen 7 3700X 8-Core Processor", true)]
        [InlineData("Intel(R) Processor N100", true)]
        [InlineData("Intel(R) Core(TM) i7-7700K CPU @ 4.20GHz", false)]
        [InlineData("AMD Ryzen 7 1700X Eight-Core Processor", false)]
        public void CpuNameIsTestedAgainstTheCurrentLists(string sName, bool supported)
        {
            // A clock of 3000 MHz passes, which leaves the name as the only thing under test.
            Win11Tester.TestResult name = runCpu(sName, 3000)[0];

            Assert.Equal(supported ? Win11Tester.TestState.pass : Win11Tester.TestState.fail, name.state);
        }

        [Fact]
        public void EarlierIntelListSpellsTheProcessorFamilyWithASpace()
        {
            // Only checks that the resource text contains this substring.
            Assert.Contains("Processor N100", TesterResources.intelNameslistWin11_22H2_23H2_2023_11_30);
        }

        [Fact]
        public void CpuWithoutNameOrClockFailsWithoutThrowing()
        {
            // Creates an empty processor key, so neither the name nor the clock value exists.
            write(keyCpu);

            // Called directly, without internaltestConstants or the type check done in runAll.
            List<Win11Tester.TestResult> results = new Win11Tester().testCPU(this);

            Assert.Equal("No processor name", results[0].sInfo);
            Assert.Equal("No clock speed", results[1].sInfo);
            Assert.Equal(Win11Tester.TestState.fail, results[0].state);
            Assert.Equal(Win11Tester.TestState.fail, results[1].state);
        }

        [Fact]
        public void MemoryPassesInWholeGB()
        {
            // Reads the host's real memory, so this test expects the machine to meet the limit.
            Win11Tester.TestResult result = run(t => t.testMemory(this), Win11Tester.TestType.memory);

            Assert.Equal(Win11Tester.TestState.pass, result.state);
            Assert.Matches(@"^\d+ GB$", result.sInfo);
        }

        [Fact]
        public void SystemDrivePassesWhenLargeAndFailsWhenNotSet()
        {
            // On Mono, "/" is the file system root. The pass expects the host's root to be large
            // enough.
            Environment.SetEnvironmentVariable("SystemDrive", "/");
            Win11Tester.TestResult result = run(t => t.testHddSpace(this), Win11Tester.TestType.hdd);
            Assert.Equal(Win11Tester.TestState.pass, result.state);

            // A null value deletes the variable. Dispose restores the original value afterwards.
            Environment.SetEnvironmentVariable("SystemDrive", null);
            result = run(t => t.testHddSpace(this), Win11Tester.TestType.hdd);
            Assert.Equal(Win11Tester.TestState.fail, result.state);
            Assert.Equal("No system drive", result.sInfo);
        }

        [Theory]
        [InlineData(2, true, "UEFI")]
        [InlineData(1, false, "Legacy BIOS")]
        [InlineData(null, false, "Unknown firmware")]
        public void FirmwareMustBeUefi(object firmware, bool pass, string sInfo)
        {
            // With null, the Control key exists but PEFirmwareType is missing, which must report
            // "Unknown firmware".
            write(@"SYSTEM\CurrentControlSet\Control", "PEFirmwareType", firmware);

            Win11Tester.TestResult result = run(t => t.testPartitionUEFI(this), Win11Tester.TestType.uefi);

            Assert.Equal(pass ? Win11Tester.TestState.pass : Win11Tester.TestState.fail, result.state);
            Assert.Equal(sInfo, result.sInfo);
        }

        [Theory]
        [InlineData(1, true, "On")]
        [InlineData(0, true, "Capable, off")]
        [InlineData(null, false, "Not capable")]
        public void SecureBootMustBeCapable(object enabled, bool pass, string sInfo)
        {
            // A value of 0 still passes, because secure boot only has to be capable. A missing
            // value counts as not capable.
            write(@"SYSTEM\CurrentControlSet\Control\SecureBoot\State", "UEFISecureBootEnabled", enabled);

            Win11Tester.TestResult result = run(t => t.testSecureBoot(this), Win11Tester.TestType.secureboot);

            Assert.Equal(pass ? Win11Tester.TestState.pass : Win11Tester.TestState.fail, result.state);
            Assert.Equal(sInfo, result.sInfo);
        }

        [Theory]
        [InlineData("MSFT0101", true, "TPM 2.0")]
        [InlineData("PNP0C31", false, "TPM 1.2")]
        [InlineData("PNP0A08", false, "No TPM")]
        public void TpmMustBeVersion2(string sDevice, bool pass, string sInfo)
        {
            // Creates an empty key named after the device. The tests expect the key name alone to
            // decide the result, and the third case writes a device that is not a TPM.
            write(@"SYSTEM\CurrentControlSet\Enum\ACPI\" + sDevice);

            Win11Tester.TestResult result = run(t => t.testTPM(this), Win11Tester.TestType.tpm);

            Assert.Equal(pass ? Win11Tester.TestState.pass : Win11Tester.TestState.fail, result.state);
            Assert.Equal(sInfo, result.sInfo);
        }

        [Fact]
        public void GraphicsPassesWhenOneAdapterHasAWddm2Driver()
        {
            write(keyDisplayClass + @"\0000", "DriverDesc", "Basic Display Adapter");
            write(keyDisplayClass + @"\0000", "DriverVersion", "10.0.19041.1");
            // A subkey without DriverDesc or DriverVersion. The expected info still names adapter
            // 0000, so such a subkey is not reported.
            write(keyDisplayClass + @"\Properties");

            Win11Tester.TestResult result = run(t => t.testGraphicsCard(this), Win11Tester.TestType.graphics);
            Assert.Equal(Win11Tester.TestState.fail, result.state);
            Assert.Equal("Basic Display Adapter (driver 10.0.19041.1)", result.sInfo);

            // The keys from the first run stay until Dispose, so this second run sees both
            // adapters. The info names the adapter that passes.
            write(keyDisplayClass + @"\0001", "DriverDesc", "GeForce GTX 1060");
            write(keyDisplayClass + @"\0001", "DriverVersion", "27.21.14.5671");

            result = run(t => t.testGraphicsCard(this), Win11Tester.TestType.graphics);
            Assert.Equal(Win11Tester.TestState.pass, result.state);
            Assert.Equal("GeForce GTX 1060 (driver 27.21.14.5671)", result.sInfo);
        }

        [Fact]
        public void ScreenPassesAt1920x1080()
        {
            // Reads the host's real display, so this test expects a 1920 x 1080 screen.
            Win11Tester.TestResult result = run(t => t.testScreenResolutions(this), Win11Tester.TestType.screen);

            Assert.Equal(Win11Tester.TestState.pass, result.state);
            Assert.Equal("1920 x 1080", result.sInfo);
        }

        [Theory]
        [InlineData("22631", 11)]
        [InlineData("19045", 10)]
        public void WindowsVersionCountsBuild22000AndLaterAs11(string sBuild, int major)
        {
            write(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", 10);
            // The stored major number stays 10 in both cases, so only the build string decides the
            // result: 22631 gives 11 and 19045 gives 10.
            write(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber", sBuild);

            Assert.Equal(major, Win11Tester.getMajorWindowsVersion());
        }
    }
}
