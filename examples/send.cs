/*
 * Sends one email from twelve positional command-line arguments and prints the result; an empty
 * eleventh argument becomes null.
 */
#:project ../src/Beltaro.Erp/src/Email/Email/Email.csproj
using Beltaro.Erp.Email;

Console.WriteLine(new SendEmail().Send(args[0], args[1], args[2], args[3], args[4], args[5], args[6], int.Parse(args[7]), args[8], args[9], args[10] == "" ? null : args[10], bool.Parse(args[11])));
