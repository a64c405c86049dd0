using System.Text.RegularExpressions;

namespace KadSchooling.Models;

public static partial class Validation
{
    /// <summary>An international number: + then country code and digits, e.g. +263771234567.</summary>
    public static bool IsPhone(string? phone) => !string.IsNullOrEmpty(phone) && PhoneRegex().IsMatch(phone);

    public static bool IsEmail(string? email) => !string.IsNullOrEmpty(email) && EmailRegex().IsMatch(email);

    /// <summary>The largest upload that a page reads into memory (10 MB), and what it says of a larger one.</summary>
    public const long MaxFileSize = 10 * 1024 * 1024;
    public const string FileTooLarge = "The file is too large: files of up to 10 MB can be uploaded.";

    [GeneratedRegex(@"^\+[1-9]\d{7,14}$")]
    private static partial Regex PhoneRegex();

    [GeneratedRegex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$")]
    private static partial Regex EmailRegex();
}
