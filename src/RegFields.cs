/*
 * Names the registration form fields, from personal details to the marketing option.
 */
namespace ZenroLio
{
    /// <summary>
    /// Regord fields
    /// </summary>
    public enum RegFields
    {
        FirstName,
        LastName,
        Email,
        Telephone,
        Password,
        PasswordConfirm,
        Marketing
    }

}
