using System.Linq;
using Xamarin.Forms;

namespace PELLATRA.Behaviors
{
    /// <summary>
    /// Formats a CEP as it is typed: digits only, at most eight, with a hyphen after the fifth
    /// (12345-678).
    /// </summary>
    public class CEPBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += Formatar;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= Formatar;
            base.OnDetachingFrom(entry);
        }

        void Formatar(object sender, TextChangedEventArgs e)
        {
            var digitos = new string((e.NewTextValue ?? "").Where(char.IsDigit).Take(8).ToArray());
            var cep = digitos.Length > 5 ? digitos.Substring(0, 5) + "-" + digitos.Substring(5) : digitos;

            if (cep != e.NewTextValue)
                ((Entry)sender).Text = cep;
        }
    }
}
