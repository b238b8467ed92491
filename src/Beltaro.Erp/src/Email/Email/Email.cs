/*
 * Sends one HTML email over SMTP using the sender's own credentials, and reports the result as a
 * text string. The single method configures the client, fills recipients from semicolon-separated
 * lists, optionally attaches a file, sends, and then disposes the message.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace Beltaro.Erp.Email
{
    public class SendEmail
    {
        public string Send(string host, string emailFrom, string emailFromPass, string emailFromName, string emailTo, string emailSubject, string emailMessage, int emailPort = 587, string emailCc = "", string emailBcc = "", string attachment = null, bool ssl = true)
        {
            // This sets a process-wide value, so it affects every later connection in the process,
            // not just this send.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            SmtpClient smtpClient = new SmtpClient();

            smtpClient.Host = host;
            smtpClient.EnableSsl = ssl;
            smtpClient.Port = emailPort;
            // The timeout is in milliseconds, so this is 20 seconds.
            smtpClient.Timeout = 20000;

            smtpClient.Credentials = new NetworkCredential(emailFrom, emailFromPass);

            MailMessage mailMessage = new MailMessage();

            mailMessage.From = new MailAddress(emailFrom, emailFromName);

            if (emailTo != "" && emailTo.Contains(";"))
            {
                string[] emailToArray = emailTo.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var item in emailToArray)
                {
                    mailMessage.To.Add(item);
                }
            }
            else if (emailTo != "")
            {
                mailMessage.To.Add(emailTo);
            }

            // CC and BCC follow the same splitting rules as To. An empty string adds nobody.
            if (emailCc != "" && emailCc.Contains(";"))
            {
                string[] emailCcArray = emailCc.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var item in emailCcArray)
                {
                    mailMessage.CC.Add(item);
                }
            }
            else if (emailCc != "")
            {
                mailMessage.CC.Add(emailCc);
            }

            if (emailBcc != "" && emailBcc.Contains(";"))
            {
                string[] emailBccArray = emailBcc.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var item in emailBccArray)
                {
                    mailMessage.Bcc.Add(item);
                }
            }
            else if (emailBcc != "")
            {
                mailMessage.Bcc.Add(emailBcc);
            }

            mailMessage.Subject = emailSubject;
            mailMessage.Body = emailMessage;
            // The body is sent as HTML, so plain text must be escaped by the caller.
            mailMessage.IsBodyHtml = true;
            mailMessage.Priority = MailPriority.Normal;

            // The argument is a file path. The file is opened when the attachment is created.
            if (attachment != null)
                mailMessage.Attachments.Add(new Attachment(attachment));

            // Only failures during sending become a returned error string. Bad addresses throw
            // earlier, outside this try.
            try
            {
                smtpClient.Send(mailMessage);
                return "Email enviado com sucesso!";
            }
            catch (Exception e)
            {
                return $"Erro ao enviar e-mail. {e}";
            }
            finally
            {
                // Disposing the message also releases its attachment's file handle.
                mailMessage.Dispose();
                mailMessage = null;
            }
        }
    }
}
