/// <summary>
/// Groups small status, limit, severity and tier enums with explicit values; Failed is -1, and
/// LicenseTier values skip numbers (2, then 5, then 10).
/// </summary>
internal enum CompletionState {
    Pending = 0,
    Completed = 1,
    Cancelled = 2,
    Failed = -1,
}

internal enum LengthLimit {
    Short = 16,
    Long = 100,
}

internal enum SeverityLevel {
    Lowest = 1,
    VeryLow = 2,
    Low = 3,
    Medium = 4,
    High = 5,
    Critical = 6,
}

internal enum LicenseTier {
    Free = 0,
    Basic = 1,
    Standard = 2,
    Premium = 5,
    Enterprise = 10,
}
