using System.Text.RegularExpressions;

namespace KadSchooling.Models;

public static partial class Validation
{
    /// <summary>An international number: + then country code and digits, e.g. +263771234567.</summary>
    public static bool IsPhone(string? phone) => !string.IsNullOrEmpty(phone) && PhoneRegex().IsMatch(phone);

    public static bool IsEmail(string? email) => !string.IsNullOrEmpty(email) && EmailRegex().IsMatch(email);

    [GeneratedRegex(@"^\+[1-9]\d{7,14}$")]
    private static partial Regex PhoneRegex();

    [GeneratedRegex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$")]
    private static partial Regex EmailRegex();
}
