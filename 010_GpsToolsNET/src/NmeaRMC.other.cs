namespace GpsToolsNET
{
} // GpsToolsNET
