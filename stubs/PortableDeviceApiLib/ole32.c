/* Stand-in for the COM library's CoUninitialize: there is no COM here, so nothing to release. */
void CoUninitialize(void)
{
}
