/*
 * Builds the row for one friend: the photo, or a local icon when there is no URL, the name, and an
 * accepted or refused marker. It also attaches the tap recognizer and the optional resend-invite
 * handler supplied by the caller.
 */
using PELLATRA.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmigoContentView : ContentView
    {
        public AmigoContentView(AmigoDoFacebook amigo, TapGestureRecognizer selecionarAmigo, EventHandler reenviarConvite = null)
        {
            InitializeComponent();

            // Tags the container with the friend's Id.
            this.slConteudo.ClassId = amigo.Id;
            //Image
            if (amigo.UrlFoto != null)
                this.fotoAmigo.Source = amigo.UrlFoto;
            else
                this.fotoAmigo.Source = "icone_pessoa.png";

            //Nome
            this.lbNomeAmigo.Text = amigo.Nome;

            // A null Confirmado leaves both markers untouched, so a friend with no answer gets no
            // marker set here.
            if (amigo.Confirmado != null)
            {
                if (amigo.Confirmado.Value)
                    this.imConfirmado.IsVisible = true;
                else
                    this.imRecusado.IsVisible = true;
            }

            // The caller owns this recognizer, and one instance may be passed to many rows.
            if (selecionarAmigo != null)
                this.slConteudo.GestureRecognizers.Add(selecionarAmigo);

            // The resend button is shown and wired only when a handler is passed; with the default
            // null it stays as declared in the XAML.
            if (reenviarConvite != null)
            {
                this.btReenviarConvite.IsVisible = true;
                this.btReenviarConvite.Clicked += reenviarConvite;
            }
        }
    }
}
