/*
 * Enums and small DTOs for enrollment applications: status and party kinds, and account, parent
 * and region records with integer ids.
 */
namespace KadSchooling.Dtos.Applications;

public enum ApplicationStatus { Draft, Submitted }
public enum DtoType { Parent, Student }

public class AccountDto { public int Id { get; set; } }
public class ParentDto { public int Id { get; set; } }
public class RegionDto { public int Id { get; set; } }
public class ClassDto { }
public class CountryDto { }
public class DistrictDto { }
