// Stand-in for the evaluation host SDK (AnalogDevices.Csa): the small shared types the plug-ins call
// (extensions, exceptions, validators, enumeration elements, widgets, commands). Not the real SDK.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows.Input;
using System.Xml.Linq;

namespace AnalogDevices.Csa
{
    /// <summary>
    /// String and XML helpers the plug-ins call as extensions.
    /// </summary>
    public static class CsaExtensions
    {
        public static bool EqualsOrdinal(this string text, string other, bool ignoreCase = false)
        {
            return string.Equals(text, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static bool Contains(this string text, string part, bool ignoreCase)
        {
            return text.IndexOf(part, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        public static void AddAttribute(this XElement element, string name, string value)
        {
            element.SetAttributeValue(name, value);
        }

        public static T AttributeValue<T>(this XElement element, string name, T defaultValue)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                return defaultValue;
            }

            return typeof(T).IsEnum
                ? (T)Enum.Parse(typeof(T), attribute.Value)
                : (T)Convert.ChangeType(attribute.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

namespace AnalogDevices.Csa.Exceptions
{
    public class Exception<TArgs> : Exception
    {
        public Exception(TArgs args, string message)
            : base(message)
        {
            this.Args = args;
        }

        public TArgs Args { get; }
    }

    public class ResolveExceptionArgs
    {
    }

    public enum RegisterOperationError
    {
        NoResponse,
        RequestFailed
    }

    public class RegisterOperationExceptionArgs
    {
        public RegisterOperationExceptionArgs(RegisterOperationError error)
        {
            this.Error = error;
        }

        public RegisterOperationError Error { get; }
    }
}

namespace AnalogDevices.Csa.Numerics
{
    public static class ParityExtensions
    {
        /// <summary>
        /// Gets 1 when the bytes hold an odd number of set bits, else 0.
        /// </summary>
        public static int GetOddParity(this byte[] bytes)
        {
            return bytes.Sum(b => BitOperations.PopCount(b)) & 1;
        }
    }
}

namespace AnalogDevices.Csa.Classes
{
    public class EnumerationElement<T>
    {
        public EnumerationElement(string name, T value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public T Value { get; }
    }
}

namespace AnalogDevices.Csa.Validation
{
    using AnalogDevices.Csa.Classes;

    public interface IValidator<T>
    {
        bool IsValid(T value);
    }

    public class VirtualRangeValidator<T> : IValidator<T> where T : IComparable<T>
    {
        private readonly T minimum;
        private readonly T maximum;

        public VirtualRangeValidator(T minimum, T maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public bool IsValid(T value) => value.CompareTo(this.minimum) >= 0 && value.CompareTo(this.maximum) <= 0;

        public override string ToString() => $"{this.minimum} to {this.maximum}";
    }

    public class VirtualEnumerationValidator<T> : IValidator<T>
    {
        public VirtualEnumerationValidator(IEnumerable<EnumerationElement<T>> elements)
        {
            this.Elements = elements.ToList();
        }

        public IReadOnlyList<EnumerationElement<T>> Elements { get; }

        public bool IsValid(T value) => this.Elements.Any(e => Equals(e.Value, value));

        public override string ToString() => string.Join(", ", this.Elements.Select(e => $"{e.Value}={e.Name}"));
    }

    public enum ValidationMessageCode
    {
        ValueInvalid
    }

    /// <summary>
    /// The validation errors a block holds.
    /// </summary>
    public class ValidationErrors
    {
        public List<string> Errors { get; } = new List<string>();

        public void ClearErrors() => this.Errors.Clear();

        public void ClearErrors(string property) => this.Errors.RemoveAll(e => e.StartsWith(property + ": "));

        public void AddError(object source, string property, ValidationMessageCode code, string message)
        {
            this.Errors.Add($"{property}: {code}: {message}");
        }
    }
}

namespace AnalogDevices.Csa.UI
{
    public enum Widgets
    {
        Default,
        EntryPointTextBox,
        DropDown,
        Enumeration
    }
}

namespace AnalogDevices.Csa.UI.Controls
{
    public class Command : ICommand
    {
        private readonly Func<object, bool> canExecute;
        private readonly Action<object> execute;

        public Command(Func<object, bool> canExecute, Action<object> execute)
        {
            this.canExecute = canExecute;
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => this.canExecute(parameter);

        public void Execute(object parameter) => this.execute(parameter);
    }
}
