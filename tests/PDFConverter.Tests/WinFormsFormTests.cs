/*
 * Runs the operations of the WinForms PDFConverter form (merge, split, encrypt, PDF to images, the
 * licence check and file search) against real files, reaching the form's private members through
 * reflection. The extern alias keeps the WinForms assembly's PDFConverter namespace apart from the
 * test project's own. xUnit makes a new instance for each test, so each test gets its own temp
 * folder, which Dispose deletes with everything in it. The form is built without running its
 * constructor. Each worker runs on an STA thread, as its button would start it, while the test
 * thread closes any window the worker opens so that the worker can finish.
 */
extern alias WinForms;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using WinForms::PDFConverter;
using Form = WinForms::PDFConverter.PDFConverter;

namespace PDFConverter.Tests
{
    public class WinFormsFormTests : IDisposable
    {
        /// <summary>
        /// This field initialiser runs for every test instance, so no two tests share a folder.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "winforms-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        // The form's constructor stops at its ciphertext title (see README); the tests build the
        // window without it: the Form base, then the form's own InitializeComponent.
        private static Form NewForm()
        {
            // GetUninitializedObject allocates the form without running any constructor or field
            // initialiser of the form class.
            var form = (Form)FormatterServices.GetUninitializedObject(typeof(Form));
            // Running the base Form constructor on the existing object sets up the control state
            // that InitializeComponent needs to create the child controls.
            typeof(System.Windows.Forms.Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
            Call(form, "InitializeComponent");
            return form;
        }

        private static object Call(object target, string name, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            // The lookup is by name alone, so the name must belong to a single method, and both
            // private and static methods are found.
            var method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            // When the target is a Type, the method is invoked as static with a null instance.
            return method.Invoke(target is Type ? null : target, args);
        }

        /// <summary>
        /// The controls are private fields set by InitializeComponent and are read by name.
        /// </summary>
        private static T Control<T>(Form form, string name) =>
            (T)typeof(Form).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        // Runs a worker as its button does, on its own thread, and closes the message box it ends with.
        private static void RunWorker(string worker, object data)
        {
            // Passing the form's Type runs the worker as a static method; IsBackground means a
            // worker that hangs cannot keep the test process alive.
            var thread = new Thread(() => Call(typeof(Form), worker, data)) { IsBackground = true };
            // Windows the worker opens, such as message boxes, need an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            var deadline = DateTime.Now.AddSeconds(60);
            // The loop polls every 200 ms for up to 60 seconds, closing every open form on each
            // pass through BeginInvoke on that form's own thread; ToList takes a snapshot because
            // closing changes the collection.
            while (!thread.Join(200) && DateTime.Now < deadline)
            {
                foreach (var box in Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                {
                    box.BeginInvoke(new Action(box.Close));
                }
            }
            Assert.False(thread.IsAlive, worker + " did not finish");
        }

        private string MakePdf(string name, int pages)
        {
            var path = Path.Combine(dir, name);
            var doc = new PdfDocument();
            for (int i = 0; i < pages; i++)
            {
                // Each page's width is 200 plus its index, so the width shows where a page came
                // from and in what order.
                doc.AddPage().Width = 200 + i;
            }
            doc.Save(path);
            return path;
        }

        [Fact]
        public void MergeJoinsTheListedPdfsInListOrder()
        {
            var form = NewForm();
            Call(form, "AddPdfmergeListView", MakePdf("a.pdf", 2));
            Call(form, "AddPdfmergeListView", MakePdf("b.pdf", 1));
            File.WriteAllText(Path.Combine(dir, "c.txt"), "not a pdf");
            // The text file is listed too; the expected widths 200, 201, 200 show that a.pdf's two
            // pages come first, then b.pdf's page, and that the text file adds nothing.
            Call(form, "AddPdfmergeListView", Path.Combine(dir, "c.txt"));
            var output = Path.Combine(dir, "merged.pdf");
            Control<TextBox>(form, "pdfmerge_output_input").Text = output;

            RunWorker("PdfmergeHandleThread", new Form.ThreadData(form));

            var merged = PdfReader.Open(output, PdfDocumentOpenMode.Import);
            Assert.Equal(new[] { 200, 201, 200 }, merged.Pages.Cast<PdfPage>().Select(p => (int)p.Width.Point));
        }

        [Fact]
        public void SplitByPageWritesOneFilePerPageInTheCurrentDirectory()
        {
            var form = NewForm();
            Control<TextBox>(form, "select_partition_file_textbox").Text = MakePdf("three.pdf", 3);
            Control<RadioButton>(form, "parition_by_page_radio").Checked = true;
            // The worker writes page_N.pdf into the process's current directory, not beside the
            // source, so the finally block removes those files.
            var pages = Enumerable.Range(1, 3).Select(i => Path.Combine(Environment.CurrentDirectory, "page_" + i + ".pdf")).ToList();
            try
            {
                RunWorker("PdfPartitionHandleThread", new Form.ThreadData(form));

                Assert.Equal(new[] { 200, 201, 202 }, pages.Select(p => (int)PdfReader.Open(p, PdfDocumentOpenMode.Import).Pages[0].Width.Point));
            }
            finally
            {
                pages.ForEach(File.Delete);
            }
        }

        [Fact]
        public void EncryptNeedsTwoDifferentPasswordsAndWritesAnAesFile()
        {
            var form = NewForm();
            Control<CheckBox>(form, "encrypt_open_password_checkbox").Checked = true;
            Control<CheckBox>(form, "encrypt_modify_doc_checkbox").Checked = false;
            Control<TextBox>(form, "encrypt_open_password_textbox").Text = "same";
            // The open and owner passwords are the same, which the worker must refuse: no output
            // is written and the row keeps the in-progress status.
            Control<TextBox>(form, "encrypt_author_password_textbox").Text = "same";
            var source = MakePdf("plain.pdf", 2);
            var output = Path.Combine(dir, "locked.pdf");
            var row = new ListViewItem(new[] { source, "待处理" });

            RunWorker("EncryptFileHandleThread", new Form.ThreadData(source, output, row, form));
            Assert.False(File.Exists(output));
            Assert.Equal("处理中...", row.SubItems[1].Text);

            Control<TextBox>(form, "encrypt_author_password_textbox").Text = "owner";
            // The same row is reused, now with two different passwords.
            RunWorker("EncryptFileHandleThread", new Form.ThreadData(source, output, row, form));
            Assert.Equal("成功", row.SubItems[1].Text);
            // Without the open password the file cannot be read.
            Assert.ThrowsAny<Exception>(() => PdfReader.Open(output, PdfDocumentOpenMode.Import));
            var locked = PdfReader.Open(output, "same", PdfDocumentOpenMode.Import);
            Assert.Equal(2, locked.PageCount);
            // In /P, bit value 4 allows printing and bit value 8 allows modifying, so masking with
            // 12 and getting 4 means print is set and modify is clear.
            Assert.Equal(4, locked.SecurityHandler.Elements.GetInteger("/P") & (4 | 8)); // may print, may not modify
        }

        [Fact]
        public void TrialPdfToImagesRendersOnlyTheFirstPages()
        {
            var form = NewForm();
            // One page more than the free limit, so exactly one page must be left out.
            var source = MakePdf("four.pdf", Form.FreeVersionLimit + 1);
            var row = new ListViewItem(new[] { source, "待处理" });

            RunWorker("PdftoimgHandleThread", new Form.ThreadData(source, dir, row, form));

            Assert.Equal("成功", row.SubItems[1].Text);
            var images = Directory.GetFiles(dir, "*.jpg").Select(Path.GetFileName).OrderBy(n => n);
            // Images are named 1.jpg up to the limit, with none for the extra page.
            Assert.Equal(Enumerable.Range(1, Form.FreeVersionLimit).Select(i => i + ".jpg"), images);
            using (var page = System.Drawing.Image.FromFile(Path.Combine(dir, "1.jpg")))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, page.RawFormat.Guid);
                // 200 points at 150 DPI is 200 * 150 / 72 = 416.67, which rounds to 417 pixels.
                Assert.Equal(Math.Round(200 * 150 / 72.0), page.Width);
            }
        }

        [Fact]
        public void WithoutAValidRegisterCodeTheFormRunsAsTrial()
        {
            // The form's own key: its values are put back afterwards.
            var key = @"SOFTWARE\AllaVia";
            var machine = Microsoft.Win32.Registry.LocalMachine;
            // The values of any existing key are kept for restoring; this is null when the key is
            // absent.
            var saved = machine.OpenSubKey(key)?.GetValueNames().ToDictionary(n => n, n => machine.OpenSubKey(key).GetValue(n));
            // Passing false means no exception is thrown if the key does not exist.
            machine.DeleteSubKeyTree(key, false);
            var form = NewForm();
            try
            {
                // First run: config.ini gives the version, the registry key is made empty.
                Assert.False(form.LoadConfigFile());
                Assert.Equal("1.0.0", Form._software_version);
                var register = new Register(key, RegDomain.LocalMachine);
                Assert.True(register.IsSubKeyExist());
                Assert.Equal("", register.ReadRegeditKey("RegisterCode"));

                // A register code that is not hex of whole bytes is refused before any decryption.
                register.WriteRegeditKey("MachineCode", form.GetMachineCode(), RegValueKind.String);
                register.WriteRegeditKey("RegisterCode", "0Z", RegValueKind.String);
                Assert.False(form.LoadConfigFile());
                Assert.False(form._is_register_code_valid || form._is_machine_code_valid || form._is_product_type_valid || form._is_license_type_valid);
                // The hex round trip keeps non-ASCII characters, spaces and digits unchanged.
                Assert.Equal("机器码 ab1", LicenseUtil.ConvertHexToString(LicenseUtil.ConvertStringToHex("机器码 ab1")));
            }
            finally
            {
                machine.DeleteSubKeyTree(key, false);
                // The key is recreated only if it existed before the test.
                saved?.ToList().ForEach(v => machine.CreateSubKey(key).SetValue(v.Key, v.Value));
            }
        }

        [Fact]
        public void FindFilesListsEveryFileUnderTheFolder()
        {
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.pdf"), "");
            // The upper-case extension checks that GetFileTypeByName treats extensions without
            // regard to case.
            File.WriteAllText(Path.Combine(dir, "sub", "b.PDF"), "");
            var found = new System.Collections.Generic.List<string>();

            Util.FindFiles(dir, found);

            // Sorting the result keeps the test independent of the order in which FindFiles visits
            // files, including those in the subfolder.
            Assert.Equal(new[] { Path.Combine(dir, "a.pdf"), Path.Combine(dir, "sub", "b.PDF") }, found.OrderBy(f => f));
            Assert.All(found, f => Assert.Equal(FileType.PDF, Util.GetFileTypeByName(f)));
        }
    }
}
