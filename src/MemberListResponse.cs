/*
 * Wraps the list of player info entries returned as a member list.
 */
using System.Collections.Generic;

public class MemberListResponse
{
    public List<OpponentInfoResponse> players;
}
