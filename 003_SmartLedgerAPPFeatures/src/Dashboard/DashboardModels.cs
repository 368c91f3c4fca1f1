/*
 * Immutable records for dashboard data: stat cards, period choices, a period-change message and
 * transaction log rows.
 */
using System;

namespace SmartLedgerAPP.Features.Dashboard;

public record DashboardStatCard(string Title, string Value, DateTime AsOfDate);
public record PeriodOption(int Value, string Label);
public record DashboardPeriodChangedMessage(int Year, int Month);
public record DashboardTransactionLog(DateTime Date, string Type, string ReferenceNo, string Description, decimal Amount);
