-- The critic's review: ProgressionAgentController calls calculateLine(score) once the critic has seen the painting
-- (context.score) and shows the returned text in the win panel.
function calculateLine(score)
    local s = context.score
    local lines
    if s.originality >= 0.5 then
        lines = { "大膽的新聲音：我從未見過這樣的作品。", "大膽而新穎。這座城市找到了它的畫家。" }
    else
        lines = { "似曾相識，但是真誠的作品。大家顯然很喜歡。", "太陽底下無新事，但觀眾很喜愛它。" }
    end
    return random.line(lines) .. " " .. string.rep("*", random.intrange(3, 6)) .. " (" .. s.name .. ")"
end
