/*
 * Builds an HTML MailMessage from the given addresses and files, writes it as an .eml file in the
 * temp folder, and hands that path to Explorer.OpenFile. Nothing is sent over SMTP. Instead, the
 * private Save extension serializes the message by reflection through the framework's internal
 * MailWriter type and MailMessage.SendAsync, and it puts an X-Unsent header first.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.IO;
using System.Text;
using SOLVONEX.SharedLibrary.Extensions;

namespace SOLVONEX.SharedLibrary.Helper
{
    public static class MailHelper
    {
        public static void SendMailWithAttachment(string subject, string htmlBody, string from = null, string[] to = null, string[] cc = null, string[] bcc = null, string[] attachmentPaths = null)
        {
            var mail = new MailMessage();

            // With no sender given, From stays unset.
            if (!string.IsNullOrWhiteSpace(from)) mail.From = new MailAddress(from);

            if (to != null && to.Any())
            {
                // Blank entries are skipped, but a malformed address makes MailAddress throw,
                // which stops the whole call. The same holds for CC and BCC.
                foreach (string address in to.Where(x => !string.IsNullOrWhiteSpace(x))) mail.To.Add(new MailAddress(address));
            }
            if (cc != null && cc.Any())
            {
                foreach (string address in cc.Where(x => !string.IsNullOrWhiteSpace(x))) mail.CC.Add(new MailAddress(address));
            }
            if (bcc != null && bcc.Any())
            {
                foreach (string address in bcc.Where(x => !string.IsNullOrWhiteSpace(x))) mail.Bcc.Add(new MailAddress(address));
            }

            mail.BodyEncoding = Encoding.UTF8;
            mail.Subject = subject;
            mail.IsBodyHtml = true;
            mail.Body = htmlBody;

            if (attachmentPaths != null && attachmentPaths.Any())
            {
                foreach (string path in attachmentPaths)
                {
                    // Paths that do not exist are skipped without notice.
                    if (File.Exists(path)) mail.Attachments.Add(new Attachment(path));
                }
            }

            // The .eml extension is appended to the unique temp file name.
            string mailPath = Path.GetTempFileName() + ".eml";
            // Resolves to the private extension below, because MailMessage itself has no Save
            // method.
            mail.Save(mailPath);
            // run .eml file
            Explorer.OpenFile(mailPath);
        }

        private static void Save(this MailMessage message, string filename, bool addUnsentHeader = true)
        {
            using (var file = File.Open(filename, FileMode.Create))
            {
                // Writes "X-Unsent: 1" as the first header line, so clients that honor it open the
                // file as an unsent draft and not as a received mail.
                if (addUnsentHeader)
                {
                    var writer = new BinaryWriter(file);
                    writer.Write(Encoding.UTF8.GetBytes("X-Unsent: 1" + Environment.NewLine));
                }

                var assembly = typeof(SmtpClient).Assembly;
                // Looked up by name through reflection, because the type is internal to the
                // assembly that holds SmtpClient.
                var mailWriterType = assembly.GetType("System.Net.Mail.MailWriter");

                const BindingFlags InstanceNonPublic = BindingFlags.Instance | BindingFlags.NonPublic;
                ConstructorInfo ctor = mailWriterType.GetConstructor(InstanceNonPublic, null, new[] { typeof(Stream), typeof(bool) }, null);
                object mailWriter = ctor.Invoke(new object[] { file, true });

                // Since .NET 5 the writer is driven by SendAsync<TIOAdapter>; the synchronous adapter
                // completes it before the call returns.
                MethodInfo method = typeof(MailMessage).GetMethod("SendAsync", InstanceNonPublic)
                    .MakeGenericMethod(assembly.GetType("System.Net.SyncReadWriteAdapter"));
                ((System.Threading.Tasks.Task)method.Invoke(message, InstanceNonPublic, null, new object[] { mailWriter, true, true, System.Threading.CancellationToken.None }, null)).GetAwaiter().GetResult();

                // Closing the writer completes the message output before the using block disposes
                // the file stream.
                MethodInfo closeMethod = mailWriter.GetType().GetMethod("Close", InstanceNonPublic);
                closeMethod.Invoke(mailWriter, InstanceNonPublic, null, Array.Empty<object>(), null);
            }
        }
    }
}
