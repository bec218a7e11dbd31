/*
 * Empty marker attribute with no members; it adds no behaviour by itself.
 */
using System;

public class UpstreamNotifyAttribute : Attribute
{
    
}
