/*
 * A team with id, name and data region; Teams is just a list of them.
 */
using System;

namespace LorreTra.ApiServices.Dto
{
    public class Team
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DataRegion { get; set; }
    }

    public class Teams : System.Collections.Generic.List<Team>
    { }
}
