using System.Runtime.CompilerServices;

// The tests replace the registry access (VADMonAggregationViewModel.registryUtil).
[assembly: InternalsVisibleTo("Talrerio.App.Features.WFHCommsKit.Tests")]
