public enum MatchType
{
    DEATHMATCH,
    DEATHMATCH_RESPAWN,
    DEATHMATCH_ELIMINATION,
    TEAM_DEATHMATCH_RESPAWN,
    TEAM_DEATHMATCH_ELIMINATION,
    // The team deathmatch with respawn that the pages write, under the name PlayerManager tests.
    SINGLE_TEAM_DEATHMATCH = TEAM_DEATHMATCH_RESPAWN
}
