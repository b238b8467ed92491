/*
 * Exercises SendEmail against a netDumbster SMTP server started in-process, which captures
 * delivered messages for inspection. One test checks a full delivery with recipient lists, HTML
 * body and attachment. The other checks that a refused connection comes back as an error string
 * with nothing delivered.
 */
using System;
using System.IO;
using System.Linq;
using netDumbster.smtp;
using Xunit;

namespace Beltaro.Erp.Email.Tests
{
    public class SendEmailTests
    {
        [Fact]
        public void SendsHtmlMessageToAllListsWithAttachment()
        {
            using var server = SimpleSmtpServer.Start();
            string attachment = Path.GetTempFileName();
            File.WriteAllText(attachment, "nota fiscal 42");

            // The semicolon-separated To list is expected to split into two addresses. Passing
            // false is what lets delivery succeed against this server, which the second test shows
            // refuses secure connections.
            string result = new SendEmail().Send("localhost", "erp@example.com", "", "Beltaro ERP", "a@example.com;b@example.com", "Pedido 42", "<p>Seu pedido foi enviado.</p>", server.Configuration.Port, "c@example.com", "d@example.com", attachment, false);

            Assert.Equal("Email enviado com sucesso!", result);
            SmtpMessage message = Assert.Single(server.ReceivedEmail);
            Assert.Contains("Beltaro ERP", message.Headers["From"]);
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, message.ToAddresses.Select(a => a.Address));
            Assert.Equal("c@example.com", Assert.Single(message.CcAddresses).Address);
            Assert.Equal("d@example.com", Assert.Single(message.BccAddresses).Address);
            Assert.Equal("Pedido 42", message.Subject);
            Assert.Contains("<p>Seu pedido foi enviado.</p>", message.Data);
            // The attachment travels base64-encoded in the raw message, so the file bytes are
            // encoded the same way to find them.
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(attachment)), message.Data);
            // Opening with FileShare.None throws if Send still holds the attachment open, so this
            // checks that the handle was released.
            File.Open(attachment, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            File.Delete(attachment);
        }

        [Fact]
        public void ReturnsErrorWhenServerRefusesSsl()
        {
            using var server = SimpleSmtpServer.Start();

            // Leaving out the trailing optional arguments leads to a secure-connection attempt
            // that this server cannot satisfy.
            string result = new SendEmail().Send("localhost", "erp@example.com", "", "Beltaro ERP", "a@example.com", "Pedido 42", "<p>Pedido</p>", server.Configuration.Port);

            // The failure is reported through the returned string rather than as an exception.
            Assert.StartsWith("Erro ao enviar e-mail.", result);
            Assert.Contains("Server does not support secure connections.", result);
            Assert.Equal(0, server.ReceivedEmailCount);
        }
    }
}
