/*
 * Plain data holders for stream admission: a playback grant, a queue ticket, and gauges for
 * capacity, queue length, per-server load and online visitors by country. They carry no behaviour.
 * Apart from empty strings, empty lists and zeros, the only defaults are a RefreshSeconds of 30
 * and CanWatch set to true.
 */
using System.Collections.Generic;

namespace BelveDex.Win.Models;

/// <summary>A playback grant.</summary>
public sealed class PlaybackGrant
{
    public string GrantId { get; set; } = "";
    /// <summary>
    /// Defaults to 30 when nothing assigns it.
    /// </summary>
    public int RefreshSeconds { get; set; } = 30;
}

/// <summary>A waiting-queue ticket.</summary>
public sealed class WaitingTicket
{
    public string TicketId { get; set; } = "";
    public long Position { get; set; }
    public long QueueSize { get; set; }
    public string Status { get; set; } = "";
}

/// <summary>Admission gauges.</summary>
public sealed class AdmissionStats
{
    public bool Paused { get; set; }
    public long HomeActive { get; set; }
    /// <summary>
    /// Starts as true, so a stats object that is never filled does not report watching as blocked.
    /// </summary>
    public bool CanWatch { get; set; } = true;
    public long StreamActive { get; set; }
    public long StreamMax { get; set; }
    public long Queue { get; set; }
    public long QueueMax { get; set; }
    public List<AdmissionServer> Servers { get; set; } = new();
    public List<VisitorCountry> Countries { get; set; } = new();
}

/// <summary>Online visitors per country.</summary>
public sealed class VisitorCountry
{
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    public string Flag { get; set; } = "";
    public long Online { get; set; }
}

/// <summary>Per-server gauge row.</summary>
public sealed class AdmissionServer
{
    public string Code { get; set; } = "";
    public long Active { get; set; }
    public long Max { get; set; }
    public string Health { get; set; } = "";
}
