/*
 * A bool-to-object value converter and a family of Entry behaviours that recompute a read-only
 * bindable IsValid on every text change. ValidatorBehavior subscribes to TextChanged on attach and
 * unsubscribes on detach, and each subclass supplies only Validar. Null or empty text is always
 * invalid and never reaches Validar, so subclasses can rely on a non-empty string.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Ixneto
{
    /// <summary>
    /// Chooses TrueObject or FalseObject from a bool.
    /// </summary>
    public class BooleanToObjectConverter<T> : IValueConverter
    {
        public T FalseObject { get; set; }
        public T TrueObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a boxed true, including null or a non-bool value, gives
            // FalseObject.
            return (value is bool b && b) ? TrueObject : FalseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((T)value).Equals(TrueObject);
        }
    }

    /// <summary>
    /// An Entry behaviour exposing IsValid, recomputed each time the text changes.
    /// </summary>
    public abstract class ValidatorBehavior : Behavior<Entry>
    {
        /// <summary>
        /// The key stays private so only this class can set IsValid; bindings see IsValidProperty
        /// as read-only, and it reads false until the first text change.
        /// </summary>
        static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(ValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        protected abstract bool Validar(string texto);

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += TextoAlterado;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= TextoAlterado;
            base.OnDetachingFrom(entry);
        }

        void TextoAlterado(object sender, TextChangedEventArgs e)
        {
            IsValid = !string.IsNullOrEmpty(e.NewTextValue) && Validar(e.NewTextValue);
        }
    }

    /// <summary>Valid from 3 characters up to MaxLength, the length the sign-up asks for.</summary>
    public class MaxLengthValidator : ValidatorBehavior
    {
        public int MaxLength { get; set; }

        /// <summary>
        /// With MaxLength 10, "ab" fails, "abc" passes and eleven characters fail; with MaxLength
        /// left at 0 nothing passes.
        /// </summary>
        protected override bool Validar(string texto) => texto.Length >= 3 && texto.Length <= MaxLength;
    }

    public class EmailValidatorBehavior : ValidatorBehavior
    {
        protected override bool Validar(string texto) =>
            Regex.Match(texto, "^[a-zA-Z0-9.!#$%&'*+\\/=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:\\.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$").Success;
    }

    public class SenhaValidatorBehavior : ValidatorBehavior
    {
        /// <summary>
        /// With no end anchor only the first four characters are checked, so "ab1." followed by
        /// spaces passes.
        /// </summary>
        protected override bool Validar(string texto) => Regex.Match(texto, "^[a-zA-Z0-9.!#$%&'*+\\/=?^_`{|}~-]{4}").Success;
    }
}
