/*
 * Shapes for reporting a cross-field problem with code and severity.
 */
namespace EstatePlanning.Services;

public enum CrossFieldIssueSeverity { Blocking, Review }

public sealed record CrossFieldIssue(string Code, string Message, CrossFieldIssueSeverity Severity);
