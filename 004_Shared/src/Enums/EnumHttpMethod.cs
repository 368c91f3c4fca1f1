/*
 * Lists five HTTP verbs, Get through Delete, as enum values.
 */
namespace Shared.Enums;

public enum EnumHttpMethod
{
    Get, Post, Put, Patch, Delete
}
