/// <summary>
/// Lists the terminal connection kinds; PGWUtil passes a member's name to
/// MainForm.pgwTerminalByType, so renaming a member changes which terminal is picked.
/// </summary>
public enum ConnectionTypes
{
    GeideaCOM,
    GeideaTCP,
    Interpay,
    Neoleap
}
