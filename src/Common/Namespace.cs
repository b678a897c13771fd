namespace BmsApplication.Common
{
    // Imported by the services; holds no types of its own.
}
