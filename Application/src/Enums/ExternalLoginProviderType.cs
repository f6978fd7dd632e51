/*
 * Names the external login providers Google and Microsoft as enum values.
 */
namespace Application.Enums
{
    public enum ExternalLoginProviderType
    {
        Google,
        Microsoft
    }
}
