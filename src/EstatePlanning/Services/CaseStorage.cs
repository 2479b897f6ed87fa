/*
 * Reads a whole JSON matter file into an EstateCase, turning a literal null document into
 * InvalidDataException.
 */
using System.Text.Json;
using EstatePlanning.Models;

namespace EstatePlanning.Services;

public static class CaseStorage
{
    public static EstateCase Load(string path) =>
        JsonSerializer.Deserialize<EstateCase>(File.ReadAllText(path)) ?? throw new InvalidDataException("The matter file holds no estate case: " + path);
}
