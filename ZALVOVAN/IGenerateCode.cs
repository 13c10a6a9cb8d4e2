/*
 * Declares one member that returns generated code as text.
 */
namespace ZALVOVAN
{
    public interface IGenerateCode
    {
        string GenerateCode();
    }
}
