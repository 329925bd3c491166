/*
 * Exercises the XML layout provider end to end against the shipped layout folder and edited copies
 * of the BM61 layout made by the Layouts helper: listing, loading, byte decoding and encoding,
 * firmware filtering and comparison, reports, signatures and malformed files. Most tests load a
 * fresh layout, change parameter values or file text, then assert on register bytes, parameter
 * text or the provider's result. The command test runs an MC01 communicator over a fake data
 * provider backed by the BM61 emulator. Three private helpers support the tests: one parses text
 * and commits it, one adds an enveloped XML signature, and one extracts PDF text through the
 * external pdftotext tool.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01;
using Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Tests.Helpers;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.ReportGenerator;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.XmlProvider
{
    public class XmlProviderTests
    {
        [Fact]
        public void ListsTheShippedLayouts()
        {
            // Sorting by name fixes the order, so infos[0] is BM61 and the two-element sequence
            // assertions below compare in a known order.
            var infos = new XmlConfigurationsProvider(Layouts.ConfigsFolder).GetModuleLayoutInfos().OrderBy(x => x.Name).ToList();

            Assert.Equal(new[] { "BM61", "IC400" }, infos.Select(x => x.Name));
            Assert.Equal(new[] { "Модули ввода", "Модули связи" }, infos.Select(x => x.EquipmentName));
            Assert.All(infos, x => Assert.Equal("1.0.0.0", x.Version));
            Assert.All(infos, x => Assert.False(x.SignatureIsValid));
            Assert.Equal("Protocol=I2C2;BusAddress=54;RequestTimeout=0", infos[0].Communications.Single(x => x.CommunicatorName == "MC01Communicator").Settings);
        }

        [Fact]
        public void ADevelopmentVersionIsListedOnlyWithTheOldOnes()
        {
            var path = Layouts.CopyOfBM61("<Version>1.0.0.0</Version>", "<Version>0.0.0.1</Version>");
            var provider = new XmlConfigurationsProvider(Path.GetDirectoryName(path));

            Assert.Empty(provider.GetModuleLayoutInfos());
            Assert.Equal("0.0.0.1", provider.GetModuleLayoutInfosWithOld().Single().Version);
        }

        [Fact]
        public void LoadsALayoutAndReadsValuesFromRegisterBytes()
        {
            var layout = Layouts.LoadBM61();

            Assert.Equal("BM61", layout.ModuleInfo.Name);
            Assert.Equal("BM61", new XmlConfigurationsProvider(Layouts.ConfigsFolder).CreateModuleLayout(layout.ModuleInfo).ModuleInfo.Name);
            Assert.Equal("Модули ввода", layout.ModuleInfo.EquipmentName);
            Assert.Equal(4, layout.ModuleInfo.Communications.Count());
            Assert.Equal(new[] { "Root.Info", "Root.Main", "Root.Channels" }, layout.ReportGroups.Select(x => x.TagsPath));
            Assert.True(layout.SavingGroups.Single().TagPaths.All(x => layout.ParametersGroup.ParameterGroupIsContainsObjectWithTag(x)));
            Assert.Equal("FW", layout.FirmwareParameters.Single().Tag);
            Assert.Equal("SN", layout.ModuleNumberParameter.Tag);
            Assert.Equal(0x20, layout.AlarmLogicParameter.Register.Address);
            Assert.Equal(0x58, layout.Parameter("Setpoint").ParameterGroup.ParentGroup.ChildGroups.Last().Parameters.First().Register.Address);

            // The 0x60-byte buffer acts as the module's whole register space from address 0, which
            // covers the highest address asserted above (0x58). Label text starts at 0x10, and the
            // eight bytes at 0x30 hold Threshold 0x007D = 125, Mode 2, Outputs 0x05 and
            // Calibration as two little-endian words.
            var values = new byte[0x60];
            Encoding.GetEncoding(1251).GetBytes("БМ-61\0").CopyTo(values, 0x10);
            new byte[] { 0x7D, 0x00, 0x02, 0x05, 0x34, 0x12, 0x78, 0x56 }.CopyTo(values, 0x30);
            foreach (var parameter in layout.ParametersGroup.GetAllParametersFromParameterGroup())
            {
                // Each parameter copies its own slice out of the shared buffer. Setting
                // CurrentValue from ModuleValue afterwards makes ToString show the value just read
                // rather than a default.
                parameter.Register.CopyToContent(0, values, true);
                parameter.CurrentValue = parameter.ModuleValue;
            }

            // 125 raw is shown as 12.5, so Threshold is scaled by ten. Formatting 12.5 through
            // ToString keeps the expected decimal separator in step with the current culture.
            Assert.Equal(12.5.ToString("0.0"), layout.Parameter("Threshold").ToString());
            Assert.Equal("Тест", layout.Parameter("Mode").ToString());
            // Outputs byte 0x05 is 101 in binary. Extracting Светодиод gives 2, which fits that
            // field sitting above a one-bit Реле field.
            Assert.Equal((byte)2, ((UnionDataType)layout.Parameter("Outputs").DataType).ExtractField("Светодиод", layout.Parameter("Outputs").ModuleValue));
            Assert.Equal("1234 5678 ", layout.Parameter("Calibration").ToString());
            Assert.Equal("БМ-61", layout.Parameter("Label").ToString());
            Assert.Equal("Текст до 16 символов", layout.Parameter("Label").Description);
        }

        [Fact]
        public void WritesValuesBackIntoRegisterBytesByDataType()
        {
            var layout = Layouts.LoadBM61();

            // -20.5 scaled by ten is -205. As a 16-bit two's-complement value that is 0xFF33,
            // stored low byte first as 33 FF.
            Assert.Equal(new byte[] { 0x33, 0xFF }, Commit(layout.Parameter("Threshold"), "-20,5"));
            Assert.Equal(new byte[] { 0x01 }, Commit(layout.Parameter("Mode"), "Включен"));
            // Mode accepts either an item name or its raw number: "Включен" commits 1 and "2"
            // commits 2.
            Assert.Equal(new byte[] { 0x02 }, Commit(layout.Parameter("Mode"), "2"));
            // Label is a 16-byte field. "Щит" plus its terminator fills 4 bytes and the remaining
            // 12 are zero-filled.
            Assert.Equal(Encoding.GetEncoding(1251).GetBytes("Щит\0").Concat(new byte[12]), Commit(layout.Parameter("Label"), "Щит"));
            var outputs = (UnionDataType)layout.Parameter("Outputs").DataType;
            // Fields are layered by passing the previous result in, starting from null. Реле 1
            // plus Светодиод 2 combine into the same 0x05 byte that the read test decoded.
            layout.Parameter("Outputs").CurrentValue = outputs.IntroduceField("Светодиод", (byte)2, outputs.IntroduceField("Реле", (byte)1, null));
            Assert.Equal(new byte[] { 0x05 }, layout.Parameter("Outputs").Register.Content);
            layout.Parameter("Calibration").CurrentValue = new ushort[] { 0x1234, 0x5678 };
            Assert.Equal(new byte[] { 0x34, 0x12, 0x78, 0x56 }, layout.Parameter("Calibration").Register.Content);

            var threshold = layout.Parameter("Threshold");
            // Both values fall just outside the accepted Threshold range, so parsing fails and
            // nothing is committed.
            Assert.False(threshold.DataType.TryParse("150.1", threshold.Format, out _));
            Assert.False(threshold.DataType.TryParse("-50.1", threshold.Format, out _));
            Assert.False(layout.Parameter("Label").DataType.TryParse("текст длиннее шестнадцати", null, out _));
        }

        [Fact]
        public void ACommandWritesItsCodeIntoTheCommandRegister()
        {
            var layout = Layouts.LoadBM61();
            var lockLogic = layout.ModuleCommands.Single(x => x.Tag == "LockLogic");
            // The command's register already holds its code right after loading, before anything
            // is sent.
            Assert.Equal(new byte[] { 0x33 }, lockLogic.Register.Content);

            // The BM61 emulator locks its logic (byte 0x20 = 255) when the code reaches 0xFF02.
            var module = new BM61ModulePrototype();
            using (var communicator = new MC01Communicator(EMC01Mode.I2C2, 0x36, new MC01FakeDataProvider(module)))
            {
                var connected = new ManualResetEventSlim();
                // Connection is asynchronous. The test waits up to ten seconds for the callback
                // before any register traffic.
                communicator.BeginConnect(connected.Set);
                Assert.True(connected.Wait(10000) && communicator.IsConnected);

                // Writing the command and reading back the alarm-logic register both happen inside
                // the using block, while the communicator is still open. The read fills that
                // register, which is what ModuleValue reports afterwards.
                communicator.Write(new[] { lockLogic.Register }, true);
                communicator.Read(new[] { layout.AlarmLogicParameter.Register });
            }

            Assert.Equal((byte)255, layout.AlarmLogicParameter.ModuleValue);
        }

        [Fact]
        public void NarrowsToAFirmwareVersionAndComparesTwoVersions()
        {
            var layout = Layouts.LoadBM61();
            var v100 = layout.FirmwareVersions.Single(x => x.Version == 100);
            var v110 = layout.FirmwareVersions.Single(x => x.Version == 110);
            Assert.Equal("1.1", v110.Title);

            // Each filtered layout is a separate object, so the v100 and v110 views can be
            // compared side by side.
            var first = layout.FilterByFirmwareVersion(v100);
            var second = layout.FilterByFirmwareVersion(v110);

            Assert.DoesNotContain(first.ParametersGroup.GetAllParametersFromParameterGroup(), x => x.Tag == "Delay");
            Assert.Contains(second.ParametersGroup.GetAllParametersFromParameterGroup(), x => x.Tag == "Delay");
            Assert.Equal(2, ((EnumDataType)first.Parameter("Mode").DataType).Items.Count);
            Assert.Equal(3, ((EnumDataType)second.Parameter("Mode").DataType).Items.Count);
            // The report group in a filtered layout points at the very same parameter instance as
            // the filtered parameter tree, not at a copy.
            Assert.Same(first.Parameter("Threshold"), first.ReportGroups.Single(x => x.Tag == "Main").Parameters.First());
            Assert.Equal(new[] { "LockLogic", "UnlockLogic" }, first.ModuleCommands.Select(x => x.Tag));
            Assert.Equal(new[] { "LockLogic" }, second.ModuleCommands.Select(x => x.Tag));
            // Putting a firmware condition on the root group means filtering to version 100
            // removes the whole tree. With it go every command and every report group, not just
            // single parameters.
            var rootFrom110 = new XmlConfigurationsProvider(Layouts.ConfigsFolder).GetModuleLayout(Layouts.CopyOfBM61("Tag=\"Root\"", "Tag=\"Root\" FirmWareVisibility=\"gte110\""));
            var none = rootFrom110.FilterByFirmwareVersion(rootFrom110.FirmwareVersions.Single(x => x.Version == 100));
            Assert.Null(none.ParametersGroup);
            Assert.Empty(none.ModuleCommands);
            Assert.Empty(none.ReportGroups);

            var comparer = new FirmwareVersionsComparer();
            comparer.SetConfiguration(layout);
            // Going from v100 to v110 adds Delay, changes Mode's item list from two to three, and
            // drops UnlockLogic. ChangedParameters lists ChannelMode twice because two changed
            // parameter instances carry that tag.
            var result = comparer.Compare(v100, v110);

            Assert.Equal(new[] { "Delay" }, result.NewParameters.Select(x => x.Tag));
            Assert.Empty(result.OldParameters);
            Assert.Equal(new[] { "Mode", "ChannelMode", "ChannelMode" }, result.ChangedParameters.Select(x => x.Tag));
            Assert.Equal(new[] { "UnlockLogic" }, result.OldCommands.Select(x => x.Tag));
            Assert.Empty(result.NewCommands);
        }

        [Fact]
        public void WritesThePdfReport()
        {
            var layout = Layouts.LoadBM61();
            layout.Parameter("Threshold").CurrentValue = (short)125;
            layout.Parameter("Mode").CurrentValue = (byte)1;
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");

            var state = new ReportGenerator(path).Generate(layout, layout.ReportGroups);
            // Generation runs in the background, so the state is polled for up to a minute until
            // it ends in either success or error.
            Assert.True(SpinWait.SpinUntil(() => state.IsSuccess || state.IsError, 60000));
            Assert.False(state.IsError, state.ErrorMessage);
            try
            {
                // ShowResult opens the file through the system shell. Where there is no shell
                // association it throws Win32Exception, and that exception alone is tolerated.
                state.ShowResult();
            }
            catch (Win32Exception)
            {
                // No desktop here to open the file with.
            }

            // A null group must drive the generator into its error state. The one-second wait
            // afterwards confirms it never also reports success.
            var failed = new ReportGenerator(path).Generate(layout, new IParameterGroup[] { null });
            Assert.True(SpinWait.SpinUntil(() => failed.IsError, 60000));
            Assert.False(SpinWait.SpinUntil(() => failed.IsSuccess, 1000));

            // The text is read only after the failed run against the same path, so these
            // assertions also show that the file still holds the first report.
            var text = PdfText(path);
            Assert.Contains("Параметры настройки модуля BM61", text);
            Assert.Contains("Порог температуры", text);
            Assert.Contains(12.5.ToString("0.0"), text);
            Assert.Contains("Включен", text);
            Assert.Contains("Канал 2", text);
        }

        [Fact]
        public void WritesTheHtmlReport()
        {
            var layout = Layouts.LoadBM61();
            layout.Parameter("Threshold").CurrentValue = (short)125;
            // EndsWith matches Mode and every ChannelMode, so each channel row also renders
            // "Включен".
            foreach (var mode in layout.ParametersGroup.GetAllParametersFromParameterGroup().Where(x => x.Tag.EndsWith("Mode")))
                mode.CurrentValue = (byte)1;

            // The progress callback is ignored. The report comes back as bytes and is decoded as
            // UTF-8 before the markup is searched.
            var html = Encoding.UTF8.GetString(new HtmlReport().GenerateReport("BM61", "17", layout.ReportGroups.Cast<XmlParameterGroup>().ToList(), _ => { }).ToArray());

            Assert.Contains("<body>", html);
            Assert.Contains("<td>" + 12.5.ToString("0.0") + "</td>", html);
            Assert.Contains("<td>Включен</td>", html);
            Assert.Contains("<th class=\"channel\">Канал 2</th>", html);
            Assert.EndsWith("</html>", html.TrimEnd());
        }

        [Fact]
        public void TheSignatureHoldsOnlyForTheUntouchedFileAndItsKey()
        {
            var path = Layouts.CopyOfBM61();
            using (var key = new RSACryptoServiceProvider(2048))
            {
                Sign(path, key);
                var publicKey = key.ToXmlString(false);

                // The layout still loads once a signature element is appended, so the extra node
                // does not break parsing.
                Assert.True(XmlSignChecker.CheckXmlSign(publicKey, path));
                Assert.True(new XmlConfigurationsProvider(Layouts.ConfigsFolder).GetModuleLayout(path) != null);

                // Changing any signed text breaks the digest, so the same public key then rejects
                // the file.
                File.WriteAllText(path, File.ReadAllText(path).Replace("Порог температуры", "Порог"));
                Assert.False(XmlSignChecker.CheckXmlSign(publicKey, path));
            }

            // The shipped file is loaded by the provider, which reports its signature as not
            // valid.
            Assert.False(new XmlConfigurationsProvider(Layouts.ConfigsFolder).GetModuleLayout(Path.Combine(Layouts.ConfigsFolder, "BM61.xml")).ModuleInfo.SignatureIsValid);
        }

        [Fact]
        public void ARuleOnAnUnknownTagGivesNoLayoutAndABrokenFileNoCrash()
        {
            var provider = new XmlConfigurationsProvider(Layouts.ConfigsFolder);

            // The three edits are: a rule pointing at a tag that does not exist, a removed closing
            // element that leaves the XML malformed, and a non-numeric refresh period. Each must
            // give null instead of an exception.
            Assert.Null(provider.GetModuleLayout(Layouts.CopyOfBM61("TagName=\"FW\"", "TagName=\"Unknown\"")));
            Assert.Null(provider.GetModuleLayout(Layouts.CopyOfBM61("</PropertyCategory>\n  <ReportLayout>", "<ReportLayout>")));
            Assert.Null(provider.GetModuleLayout(Layouts.CopyOfBM61("RefreshPeriod=\"10\"", "RefreshPeriod=\"zehn\"")));
        }

        [Fact]
        public void ArrayAndTableCopiesKeepPrivateWriteAccessAndAHiddenArrayItemGivesNone()
        {
            var provider = new XmlConfigurationsProvider(Layouts.ConfigsFolder);
            var path = Layouts.CopyOfBM61();
            // The search strings include a line break and exact indentation, so they only match if
            // the file uses "\n" line endings and that layout. If they do not match, the text is
            // unchanged and the counts below fail.
            File.WriteAllText(path, File.ReadAllText(path)
                .Replace("PrivateWriteAccess=\"false\">\n        <Name>Порог входа", "PrivateWriteAccess=\"true\">\n        <Name>Порог входа")
                .Replace("PrivateWriteAccess=\"false\">\n          <Name>Уставка", "PrivateWriteAccess=\"true\">\n          <Name>Уставка"));
            var parameters = provider.GetModuleLayout(path).ParametersGroup.GetAllParametersFromParameterGroup().ToList();
            // The flag set on one array item carries to all four expanded In copies, and the flag
            // on the table item carries to both Setpoint copies.
            Assert.Equal(4, parameters.Count(x => x.Tag.StartsWith("In") && x.IsPrivateWriteAccess));
            Assert.Equal(2, parameters.Count(x => x.Tag == "Setpoint" && x.IsPrivateWriteAccess));

            var hidden = provider.GetModuleLayout(Layouts.CopyOfBM61("<Item Visible=\"true\" Refresh=\"false\" ImmediateWrite=\"false\" PrivateWriteAccess=\"false\">\n        <Name>Порог входа",
                "<Item Visible=\"false\" Refresh=\"false\" ImmediateWrite=\"false\" PrivateWriteAccess=\"false\">\n        <Name>Порог входа"));
            // Hiding the array item removes every copy generated from it, while the table's
            // Setpoint copies are unaffected.
            Assert.DoesNotContain(hidden.ParametersGroup.GetAllParametersFromParameterGroup(), x => x.Tag.StartsWith("In"));
            Assert.Equal(2, hidden.ParametersGroup.GetAllParametersFromParameterGroup().Count(x => x.Tag == "Setpoint"));
        }

        [Fact]
        public void DataTypesKeepToTheirSizeAndRefuseWhatDoesNotFit()
        {
            // Byte64 still occupies a single byte.
            Assert.Equal(1u, new DataType(EBaseType.Byte64).GetByteLength());
            Assert.False(Layouts.LoadBM61().Parameter("Mode").DataType.TryParse("300", null, out _));
            // A fixed four-char array reads exactly four bytes from the offset and ignores the
            // rest of the buffer.
            Assert.Equal("ABCD", new ArrayDataType(EBaseType.Char, 4).FetchValue(Encoding.ASCII.GetBytes("ABCDEF"), 0));

            var bytes = new ArrayDataType(EBaseType.Byte, 4);
            // A shorter value is accepted: two items parse into a four-byte array type.
            Assert.True(bytes.TryParse("01 02", null, out var two));
            var data = new byte[] { 9, 9, 9, 9 };
            // Committing writes only the parsed items, so bytes three and four keep their old 9s.
            bytes.CommitValue(two, data, 0);
            Assert.Equal(new byte[] { 1, 2, 9, 9 }, data);
            Assert.False(bytes.TryParse("01 XY", null, out _));
            // Items must be hex and separated by exactly one space; a doubled space is rejected.
            Assert.False(bytes.TryParse("01  02", null, out _));
        }

        /// <summary>
        /// Asserts that the text parses before committing, so a failing parse stops the test here
        /// instead of committing a default value. Returns the register bytes that the assignment
        /// produced.
        /// </summary>
        private static byte[] Commit(IParameter parameter, string text)
        {
            Assert.True(parameter.DataType.TryParse(text, parameter.Format, out var value));
            parameter.CurrentValue = value;
            return parameter.Register.Content;
        }

        private static void Sign(string path, RSA key)
        {
            // Whitespace is preserved so the bytes that are hashed match the file as it is later
            // read back for checking.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(path);
            var signedXml = new SignedXml(document) { SigningKey = key };
            // An empty URI references the whole document. The enveloped transform leaves the
            // signature element itself out of the digest, so appending it to the root afterwards
            // does not invalidate it.
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            document.Save(path);
        }

        private static string PdfText(string path)
        {
            // pdftotext must be on PATH. The "-" argument sends the extracted text to standard
            // output, which is redirected here.
            var process = Process.Start(new ProcessStartInfo("pdftotext", $"\"{path}\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            // Standard output is read to the end before waiting, so a full pipe cannot block the
            // child process while the test waits for it to exit.
            var text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return text;
        }
    }
}
