// Imported by four weapon scripts; no type of it is used
namespace AssemblyCSharp
{
}
