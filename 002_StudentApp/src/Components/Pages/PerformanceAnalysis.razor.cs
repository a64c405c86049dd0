/*
 * Declares a Statistic parameter that defaults to an empty instance.
 */
using KadSchooling.Dtos;
using Microsoft.AspNetCore.Components;

namespace StudentApp.Components.Pages;

public partial class PerformanceAnalysis
{
    [Parameter] public Statistic Statistic { get; set; } = new();
}
