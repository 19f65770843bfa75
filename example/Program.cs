// The phone head's part, on the stand-in phone: start the platform, load the app, start it, then
// hand the screen to the user (one command a line on standard input).
using System;
using Telefone;

var aparelho = new Aparelho();
Console.Write(aparelho.Abrir(() => new PELLATRA.App()));

string comando;
while ((comando = Console.ReadLine()) != null && comando.Trim() != "quit")
{
    Console.WriteLine("> " + comando);
    Console.Write(aparelho.Executar(comando));
}
