/*
 * Pairs a login branch name, guest or fb, with its platform login result.
 */
using System;

[Serializable]
public class LogiedBranchInfo
{
	public string branch;
	public UserPlatformInfo info;
}
