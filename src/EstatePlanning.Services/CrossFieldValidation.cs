namespace EstatePlanning.Services;

public enum CrossFieldIssueSeverity { Blocking, Review }
