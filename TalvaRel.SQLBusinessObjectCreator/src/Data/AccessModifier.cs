/*
 * Defines two choices, Internal and Public; Internal, the first member, is the default value.
 */
namespace TalvaRel.SQLBusinessObjectCreator.Data {
  public enum AccessModifier {
    Internal,
    Public
  }
}
