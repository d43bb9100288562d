/*
 * What an interest advertiser offers to customers, one bit per need; AIInterestManager checks
 * bits 0 and 1, the same two needs that AIInterestCustomer tracks.
 */
using System;

[Flags]
public enum AIInterestNeeds
{
  None = 0,
  Art = 1 << 0,
  Rest = 1 << 1
}
